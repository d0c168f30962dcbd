/*
 * Builds and drives the command-block editor of the NetClient form. Create_Combo fills a kind
 * selector for the block being edited. Com_Detail turns a block's command name and comma-separated
 * parameters into a caption, Change_Image picks its icon file, and Zukei_Output draws both onto a
 * fresh bitmap for the block's picture box. Blocks live in Com_Info, indexed by routine
 * (Access_Routine) and block number, while Drop_Image holds their picture boxes at the flat index
 * routine * Max_Command_No + block. The mouse handlers share Click_No, Access_Image_No, Dragpoint
 * and the isDraggable/isLineStart flags to move selected blocks or begin a link, and the remaining
 * handlers keep slider/text pairs and an address list in step.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using HidSharp;
using System.Collections.Generic;

namespace MILANOR
{
	public partial class NetClient : System.Windows.Forms.Form {

		private void IP_Edit_keypress(object sender, KeyPressEventArgs e)
		{
		}
		/// <summary>
		/// Builds the kind selector and the OK button for block No of the current routine and adds
		/// both to Command_Panel. The items offered depend on Command_Name, and each item's
		/// position is the numeric code that Com_Detail and Change_Image later read back from Para,
		/// so the order of the Add calls carries meaning. For example, the fifth wait item, index
		/// 4, is the set-time wait that Com_Detail prints with hour and minute fields.
		/// </summary>
		private void Create_Combo(int No)
		{
			// A new combo is created on every call and the field is pointed at it, so the previous
			// one is no longer reachable through Command_Kind_Combo.
			Command_Kind_Combo = new System.Windows.Forms.ComboBox();
			Command_Kind_Combo.Size = new Size(150, 20);
			Command_Kind_Combo.Location = new Point(3, 434);
			Command_Kind_Combo.Name = "Command_Kind_Combo";
			// DropDownList allows picking only from the listed items, so the selection is an index
			// into the list or -1.
			Command_Kind_Combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// Each branch below compares Command_Name against one name or a pair of names. A name
			// matched by none of them adds no items at all.
			if (this.Com_Info[this.Access_Routine, No].Command_Name == "server")
			{
				this.Command_Kind_Combo.Items.Add("「１」を送る");
				this.Command_Kind_Combo.Items.Add("「２」を送る");
				this.Command_Kind_Combo.Items.Add("「３」を送る");
				this.Command_Kind_Combo.Items.Add("「４」を送る");
				this.Command_Kind_Combo.Items.Add("「５」を送る");
				this.Command_Kind_Combo.Items.Add("「６」を送る");
				this.Command_Kind_Combo.Items.Add("「７」を送る");
			}
			else
			{
				// Wait blocks get eleven items, indices 0 to 10. Com_Detail lists codes 0 to 9 for
				// wait and shows its last caption for anything else, which is code 10 here.
				if (this.Com_Info[this.Access_Routine, No].Command_Name == "wait")
				{
					this.Command_Kind_Combo.Items.Add("明るくなるまで停止");
					this.Command_Kind_Combo.Items.Add("暗くなるまで停止");
					this.Command_Kind_Combo.Items.Add("設定温度以上になるまで停止");
					this.Command_Kind_Combo.Items.Add("設定温度以下になるまで停止");
					this.Command_Kind_Combo.Items.Add("設定時刻になるまで停止");
					this.Command_Kind_Combo.Items.Add("外部信号入力があるまで停止");
                    this.Command_Kind_Combo.Items.Add("外部SW入力があるまで停止");
                    this.Command_Kind_Combo.Items.Add("圧力センサ入力があるまで停止");
                    this.Command_Kind_Combo.Items.Add("傾きセンサ入力があるまで停止");
                    this.Command_Kind_Combo.Items.Add("赤外線センサ入力があるまで停止");
                    this.Command_Kind_Combo.Items.Add("磁気センサ入力があるまで停止");
                }
                else
				{
					// If blocks get nineteen items, indices 0 to 18. Com_Detail lists codes 0 to
					// 17 and shows its last caption for any other code, which is 18 here.
					if (this.Com_Info[this.Access_Routine, No].Command_Name == "if")
					{
						this.Command_Kind_Combo.Items.Add("設定値より明るければ");
						this.Command_Kind_Combo.Items.Add("設定値より暗ければ");
						this.Command_Kind_Combo.Items.Add("設定温度より高ければ");
						this.Command_Kind_Combo.Items.Add("設定温度より低ければ");
						this.Command_Kind_Combo.Items.Add("設定温度と同じなら");
						this.Command_Kind_Combo.Items.Add("設定時刻より前なら");
						this.Command_Kind_Combo.Items.Add("設定時刻より後なら");
						this.Command_Kind_Combo.Items.Add("外部信号がONなら");
						this.Command_Kind_Combo.Items.Add("外部信号がOFFなら");
                        this.Command_Kind_Combo.Items.Add("外部SWがONなら");
                        this.Command_Kind_Combo.Items.Add("外部SWがOFFなら");
                        this.Command_Kind_Combo.Items.Add("圧力センサがONなら");
                        this.Command_Kind_Combo.Items.Add("圧力センサがOFFなら");
                        this.Command_Kind_Combo.Items.Add("傾きセンサがONなら");
                        this.Command_Kind_Combo.Items.Add("傾きセンサがOFFなら");
                        this.Command_Kind_Combo.Items.Add("赤外線センサがONなら");
                        this.Command_Kind_Combo.Items.Add("赤外線センサがOFFなら");
                        this.Command_Kind_Combo.Items.Add("磁気センサがONなら");
                        this.Command_Kind_Combo.Items.Add("磁気センサがOFFなら");
                    }
                    else
					{
						if (this.Com_Info[this.Access_Routine, No].Command_Name == "prog")
						{
							this.Command_Kind_Combo.Items.Add("プログラムを送る");
						}
						else
						{
							// prog_ip adds a second item for sending to a group. Com_Detail treats
							// any code other than 0 as the group form.
							if (this.Com_Info[this.Access_Routine, No].Command_Name == "prog_ip")
							{
								this.Command_Kind_Combo.Items.Add("プログラムを送る");
								this.Command_Kind_Combo.Items.Add("グループに送る");
							}
							else
							{
								// Both message senders share the first two items. Only the
								// address-based variant gets a third item, for the group, which
								// Com_Detail reaches through its fallback branch.
								if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_message_s" || this.Com_Info[this.Access_Routine, No].Command_Name == "m_message_ip_s")
								{
									this.Command_Kind_Combo.Items.Add("メッセージを送る");
									this.Command_Kind_Combo.Items.Add("音連動メッセージを送る");
									if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_message_ip_s")
									{
										this.Command_Kind_Combo.Items.Add("グループに送る");
									}
								}
								else
								{
									if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_message_r")
									{
										this.Command_Kind_Combo.Items.Add("メッセージを受ける");
									}
									else
									{
										// The receiving pass block offers only the password item,
										// index 0, while the sending one adds two more at indices
										// 1 and 2.
										if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_pass_s" || this.Com_Info[this.Access_Routine, No].Command_Name == "m_pass_r")
										{
											this.Command_Kind_Combo.Items.Add("パスワードを設定する");
											if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_pass_s")
											{
												this.Command_Kind_Combo.Items.Add("重要なメッセージ");
												this.Command_Kind_Combo.Items.Add("確認画面表示");
											}
										}
										else
										{
											if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_loop_s")
											{
												this.Command_Kind_Combo.Items.Add("繰り返し開始");
												this.Command_Kind_Combo.Items.Add("繰り返し終了");
											}
											else
											{
												if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_font_s")
												{
													this.Command_Kind_Combo.Items.Add("フォントの大きさ");
													this.Command_Kind_Combo.Items.Add("フォントの色");
													this.Command_Kind_Combo.Items.Add("画面の背景色");
													this.Command_Kind_Combo.Items.Add("メッセージの背景色");
												}
												else
												{
													// m_font_r offers the same four items as m_font_s,
													// and Change_Image and Com_Detail treat the two
													// names alike.
													if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_font_r")
													{
														this.Command_Kind_Combo.Items.Add("フォントの大きさ");
														this.Command_Kind_Combo.Items.Add("フォントの色");
														this.Command_Kind_Combo.Items.Add("画面の背景色");
														this.Command_Kind_Combo.Items.Add("メッセージの背景色");
													}
													else
													{
														if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_sound_r")
														{
															this.Command_Kind_Combo.Items.Add("音１を鳴らす");
															this.Command_Kind_Combo.Items.Add("音２を鳴らす");
															this.Command_Kind_Combo.Items.Add("音３を鳴らす");
															this.Command_Kind_Combo.Items.Add("音４を鳴らす");
															this.Command_Kind_Combo.Items.Add("音５を鳴らす");
															this.Command_Kind_Combo.Items.Add("音６を鳴らす");
															this.Command_Kind_Combo.Items.Add("音７を鳴らす");
															this.Command_Kind_Combo.Items.Add("音８を鳴らす");
															this.Command_Kind_Combo.Items.Add("音９を鳴らす");
															this.Command_Kind_Combo.Items.Add("音１０を鳴らす");
														}
														else
														{
															// The time wait is index 0 on every build. The
															// aurora_Mode items follow at indices 1 to 5,
															// matching codes 1 to 5 in Com_Detail, so a block
															// stored with one of those codes has a matching item
															// only when MyConst.aurora_Mode is on.
															if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_wait_s" || this.Com_Info[this.Access_Routine, No].Command_Name == "m_wait_r")
															{
																this.Command_Kind_Combo.Items.Add("設定時刻になるまで待ち");
																if (MyConst.aurora_Mode)
																{
																	this.Command_Kind_Combo.Items.Add("明るくなるまで停止");
																	this.Command_Kind_Combo.Items.Add("暗くなるまで停止");
																	this.Command_Kind_Combo.Items.Add("設定温度以上になるまで停止");
																	this.Command_Kind_Combo.Items.Add("設定温度以下になるまで停止");
																	this.Command_Kind_Combo.Items.Add("信号入力があるまで停止");
																}
															}
															else
															{
																// The sender-side if always has six items, indices 0
																// to 5, then seven aurora_Mode items at 6 to 12.
																// Com_Detail reads these as codes 6 to 11 and,
																// through its fallback, 12.
																if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_if_s")
																{
																	this.Command_Kind_Combo.Items.Add("設定時刻より前なら");
																	this.Command_Kind_Combo.Items.Add("設定時刻より後なら");
																	this.Command_Kind_Combo.Items.Add("重要なメッセージなら");
																	this.Command_Kind_Combo.Items.Add("重要なメッセージでないなら");
																	this.Command_Kind_Combo.Items.Add("使用時間が超過しているなら");
																	this.Command_Kind_Combo.Items.Add("使用時間が超過していないなら");
																	if (MyConst.aurora_Mode)
																	{
																		this.Command_Kind_Combo.Items.Add("設定値より明るければ");
																		this.Command_Kind_Combo.Items.Add("設定値より暗ければ");
																		this.Command_Kind_Combo.Items.Add("設定温度より高ければ");
																		this.Command_Kind_Combo.Items.Add("設定温度より低ければ");
																		this.Command_Kind_Combo.Items.Add("設定温度と同じなら");
																		this.Command_Kind_Combo.Items.Add("外部信号がONなら");
																		this.Command_Kind_Combo.Items.Add("外部信号がOFFなら");
																	}
																}
																else
																{
																	// The receiver-side if has ten items, indices 0 to
																	// 9. Codes 6 and 7 compare against an address text
																	// that Com_Detail prints from the second field.
																	if (this.Com_Info[this.Access_Routine, No].Command_Name == "m_if_r")
																	{
																		this.Command_Kind_Combo.Items.Add("設定時刻より前なら");
																		this.Command_Kind_Combo.Items.Add("設定時刻より後なら");
																		this.Command_Kind_Combo.Items.Add("重要なメッセージなら");
																		this.Command_Kind_Combo.Items.Add("重要なメッセージでないなら");
																		this.Command_Kind_Combo.Items.Add("使用時間が超過しているなら");
																		this.Command_Kind_Combo.Items.Add("使用時間が超過していないなら");
																		this.Command_Kind_Combo.Items.Add("設定したアドレスなら");
																		this.Command_Kind_Combo.Items.Add("設定したアドレスでないなら");
																		this.Command_Kind_Combo.Items.Add("エラーメッセージなら");
																		this.Command_Kind_Combo.Items.Add("エラーメッセージでないなら");
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The stored choice is parsed from Para with MyFunction.CutData at position 1 with
			// ','. It must be a valid index for the items just added, or -1, and text that does
			// not parse makes int.Parse throw. The change handler is attached only after this
			// assignment, so setting the initial index does not run Command_Kind_Combo_Changed.
			this.Command_Kind_Combo.SelectedIndex = int.Parse(MyFunction.CutData(this.Com_Info[this.Access_Routine, No].Para, 1, ','));
			this.Command_Kind_Combo.SelectedIndexChanged += new System.EventHandler(this.Command_Kind_Combo_Changed);
			this.Command_Panel.Controls.Add(this.Command_Kind_Combo);
			// Like the combo, a new OK button is created on each call and placed at a fixed
			// position in Command_Panel.
			this.OK_Button = new System.Windows.Forms.Button();
			this.OK_Button.Size = new System.Drawing.Size(141, 23);
			this.OK_Button.Location = new System.Drawing.Point(9, 649);
			this.OK_Button.Text = "OK";
			this.OK_Button.Name = "OK_Button";
			this.OK_Button.BackColor = System.Drawing.SystemColors.Control;
			// As the form's AcceptButton, it is clicked when Enter is pressed in the form, which
			// runs OK_Button_Click.
			this.AcceptButton = this.OK_Button;
			this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
			this.Command_Panel.Controls.Add(this.OK_Button);
		}
		/// <summary>
		/// Copies the slider value into the TextBox stored in the slider's Tag. ParaEdit_Leave_ETC
		/// reads a TrackBar from the text box's Tag, so each pair of controls refers to the other
		/// in both directions.
		/// </summary>
		private void trackBar_Scroll_ETC(object sender, System.EventArgs e)
		{
			// Mono raises Scroll when the slider's handle is created, before its Tag is set.
			if (((System.Windows.Forms.TrackBar)sender).Tag == null) { return; }
			((System.Windows.Forms.TextBox)(((System.Windows.Forms.TrackBar)sender).Tag)).Text = (sender as TrackBar).Value.ToString();
		}
		/// <summary>
		/// Checks the text box's contents against the paired slider in its Tag when focus leaves.
		/// An in-range number moves the slider. A number outside Minimum..Maximum, or text that
		/// does not parse, is replaced by the slider's current value. With a range of 0 to 100,
		/// typing 150 or abc restores the slider's value, while typing 40 moves the slider to 40.
		/// </summary>
		private void ParaEdit_Leave_ETC(object sender, System.EventArgs e)
		{
			try
			{
				int typed = int.Parse((sender as System.Windows.Forms.TextBox).Text);
				// Both bounds are inclusive, so a value equal to Minimum or Maximum is accepted.
				if (typed > ((System.Windows.Forms.TrackBar)((System.Windows.Forms.TextBox)sender).Tag).Maximum || ((System.Windows.Forms.TrackBar)((System.Windows.Forms.TextBox)sender).Tag).Minimum > typed)
				{
					(sender as System.Windows.Forms.TextBox).Text = ((System.Windows.Forms.TrackBar)((System.Windows.Forms.TextBox)sender).Tag).Value.ToString();
				}
				else
				{
					((System.Windows.Forms.TrackBar)((System.Windows.Forms.TextBox)sender).Tag).Value = typed;
				}
			}
			catch
			{
				(sender as System.Windows.Forms.TextBox).Text = ((System.Windows.Forms.TrackBar)((System.Windows.Forms.TextBox)sender).Tag).Value.ToString();
			}
		}
		/// <summary>
		/// Joins the four address boxes with dots and appends the result as a new row of the list
		/// view named IP_List. Boxes holding A, B, C and D give A.B.C.D.
		/// </summary>
		private void IP_List_AddButton_Click(object sender, System.EventArgs e)
		{
			int i = 0;
			string address = "";
			// The boxes are checked in order as they are joined, so an empty box stops the method
			// with an error message before anything is added to the list.
			while (i < 4)
			{
				if (this.IP_Edit[i].Text == "")
				{
					System.Windows.Forms.MessageBox.Show("IPアドレスが設定されておりません。", "エラー", System.Windows.Forms.MessageBoxButtons.OK);
					return;
				}
				address += this.IP_Edit[i].Text;
				// A dot follows only the first three parts, so the address has no trailing dot.
				if (i < 3)
				{
					address += ".";
				}
				i++;
			}
			System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
			item.Text = address;
			
			// Find searches all child controls by name, recursively. When no IP_List is found, the
			// new row is discarded without a message.
			System.Windows.Forms.Control[] found = base.Controls.Find("IP_List", true);
			if (found.Length != 0)
			{
                ((ListView)found[0]).Items.Add(item);
			}
			// Only the last box is cleared, and the first three parts stay in place for the next
			// entry.
			this.IP_Edit[3].Text = "";
		}
		/// <summary>
		/// Removes the selected rows from IP_List. Nothing happens if the list is not found or no
		/// row is selected.
		/// </summary>
		private void IP_List_DeleteButton_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Control[] found = base.Controls.Find("IP_List", true);
			if (found.Length != 0)
			{
				foreach (System.Windows.Forms.ListViewItem item in ((System.Windows.Forms.ListView)found[0]).SelectedItems)
				{
					((System.Windows.Forms.ListView)found[0]).Items.Remove(item);
				}
			}
		}
		/// <summary>
		/// Redraws block cNo of the current routine. It sizes a new bitmap with Get_graphic_Width
		/// and Get_graphic_Height and stores it in the block's picture box. It then draws the icon
		/// chosen by Change_Image and, for all but start and end blocks, writes the Com_Detail
		/// caption centred over it.
		/// </summary>
		private void Zukei_Output(int cNo)
		{
			this.graphic_width = this.Get_graphic_Width(this.Com_Info[this.Access_Routine, cNo].Command_Name, this.Com_Info[this.Access_Routine, cNo].Para);
			this.graphic_height = this.Get_graphic_Height(this.Com_Info[this.Access_Routine, cNo].Command_Name, this.Com_Info[this.Access_Routine, cNo].Para);
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(this.graphic_width, this.graphic_height);
			// Drop_Image is one flat array for all routines: block c of routine r sits at r *
			// Max_Command_No + c.
			this.Drop_Image[this.Access_Routine * NetClient.Max_Command_No + cNo].Image = image;
			Graphics graphics = Graphics.FromImage(this.Drop_Image[this.Access_Routine * NetClient.Max_Command_No + cNo].Image);
			// The icon is loaded from disk on every redraw, drawn at its own size from the
			// top-left corner, and disposed right after drawing.
			System.Drawing.Image icon = System.Drawing.Image.FromFile(this.Change_Image(this.Access_Routine, cNo));
			graphics.DrawImage(icon, 0, 0, icon.Width, icon.Height);
			icon.Dispose();
			// Start and end blocks, in their plain and m_ forms, get only the icon and no caption.
			// The & operators evaluate every comparison, which gives the same result as && for
			// these string tests.
			if ((this.Com_Info[this.Access_Routine, cNo].Command_Name != "start" & this.Com_Info[this.Access_Routine, cNo].Command_Name != "end") & this.Com_Info[this.Access_Routine, cNo].Command_Name != "m_start_s" & this.Com_Info[this.Access_Routine, cNo].Command_Name != "m_end_s" & this.Com_Info[this.Access_Routine, cNo].Command_Name != "m_start_r" & this.Com_Info[this.Access_Routine, cNo].Command_Name != "m_end_r")
			{
				System.Drawing.StringFormat stringFormat = new System.Drawing.StringFormat();
				stringFormat.Alignment = System.Drawing.StringAlignment.Center;
				stringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
				// objFont is disposed here and reassigned in every branch below. It must therefore
				// hold a live font on entry, and each path through this block leaves a new one in
				// place for the next call.
				this.objFont.Dispose();	// 前のフォントを解放する（下で作り直す）
				// In activity-diagram mode, if-type captions are drawn in bold blue and all others
				// in plain black, on one line centred in the whole bitmap.
				if (this.アクティビティ図ToolStripMenuItem.Checked)
				{
					string caption = this.Com_Detail(this.Com_Info[this.Access_Routine, cNo].Command_Name, this.Com_Info[this.Access_Routine, cNo].Para);
					System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, this.graphic_width, this.graphic_height);
					if (((this.Com_Info[this.Access_Routine, cNo].Command_Name == "if" || this.Com_Info[this.Access_Routine, cNo].Command_Name == "m_if_s") || this.Com_Info[this.Access_Routine, cNo].Command_Name == "m_if_r"))
					{
						this.objFont = new System.Drawing.Font("ＭＳ Ｐゴシック", 10f, System.Drawing.FontStyle.Bold);
						graphics.DrawString(caption, this.objFont, System.Drawing.Brushes.Blue, rect, stringFormat);
					}
					else
					{
						this.objFont = new System.Drawing.Font("ＭＳ Ｐゴシック", 10f);
						graphics.DrawString(caption, this.objFont, System.Drawing.Brushes.Black, rect, stringFormat);
					}
				}
				else
				{
					// In the other mode every caption is plain black, and each double space
					// becomes a line break. For example, a wait with code 0 and value 300 gets a
					// caption with a double space after its first phrase, so it is drawn as two
					// lines, the second being 停止 300.
					this.objFont = new System.Drawing.Font("ＭＳ Ｐゴシック", 10f);
					string caption = this.Com_Detail(this.Com_Info[this.Access_Routine, cNo].Command_Name, this.Com_Info[this.Access_Routine, cNo].Para);
					System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, this.graphic_width, this.graphic_height);
					caption = caption.Replace("  ", "\r\n");
					graphics.DrawString(caption, this.objFont, System.Drawing.Brushes.Black, rect, stringFormat);
				}
				stringFormat.Dispose();
			}
			graphics.Dispose();
		}
		/// <summary>
		/// Builds the caption for a block from its command name and its comma-separated Para.
		/// fields[0] is the kind code picked in Create_Combo, and later fields hold that kind's
		/// values. Within each command, the final else catches every code not matched before it, so
		/// an unknown code shows the last caption. Numeric fields go through int.Parse, so
		/// non-numeric text throws FormatException, and a missing field throws
		/// IndexOutOfRangeException.
		/// </summary>
		private string Com_Detail(string comname, string para)
		{
			string[] fields = para.Split(new char[]
			{
				','
			});
			string result;
			// Server codes 0 to 5 map to the first six captions. Any other value, including 6,
			// gives the seventh.
			if (comname == "server")
			{
				if (fields[0] == "0")
				{
					result = "「１」を送る";
				}
				else
				{
					if (fields[0] == "1")
					{
						result = "「２」を送る";
					}
					else
					{
						if (fields[0] == "2")
						{
							result = "「３」を送る";
						}
						else
						{
							if (fields[0] == "3")
							{
								result = "「４」を送る";
							}
							else
							{
								if (fields[0] == "4")
								{
									result = "「５」を送る";
								}
								else
								{
									if (fields[0] == "5")
									{
										result = "「６」を送る";
									}
									else
									{
										result = "「７」を送る";
									}
								}
							}
						}
					}
				}
			}
			else
			{
				if (comname == "wait")
				{
					// Parsing and reformatting drops leading zeros and surrounding spaces, so a
					// stored 0300 prints as 300.
					if (fields[0] == "0")
					{
						result = "明るくなるまで  停止 " + int.Parse(fields[1]).ToString();
					}
					else
					{
						if (fields[0] == "1")
						{
							result = "暗くなるまで  停止 " + int.Parse(fields[1]).ToString();
						}
						else
						{
							if (fields[0] == "2")
							{
								result = int.Parse(fields[1]).ToString() + "度以上になるまで停止";
							}
							else
							{
								if (fields[0] == "3")
								{
									result = int.Parse(fields[1]).ToString() + "度以下になるまで停止";
								}
								else
								{
									if (fields[0] == "4")
									{
										// The time wait takes the hour from the second field and
										// the minute from the third. Para 4,07,05 prints as 7時5分
										// after the set-time text.
										result = "設定時刻待ち  " + int.Parse(fields[1]).ToString() + "時" + int.Parse(fields[2]).ToString() + "分";
									}
									else
									{
										if (fields[0] == "5")
										{
											result = "信号入力があるまで停止";
										}
										else
										{
                                            if (fields[0] == "6")
                                            {
                                                result = "外部SW入力待ち";
                                            }
                                            else
                                            {
                                                if (fields[0] == "7")
                                                {
                                                    result = "圧力センサ入力待ち";
                                                }
                                                else
                                                {
                                                    if (fields[0] == "8")
                                                    {
                                                        result = "傾きセンサ入力待ち";
                                                    }
                                                    else
                                                    {
                                                        if (fields[0] == "9")
                                                        {
                                                            result = "赤外線入力待ち";
                                                        }
                                                        else
                                                        {
                                                            result = "磁気センサ入力待ち";
                                                        }
                                                    }
                                                }
                                            }                                            
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// Condition captions list codes 0 to 17 explicitly, and anything else falls to
					// the last one.
					if (comname == "if")
					{
						if (fields[0] == "0")
						{
							result = "明るさ > " + int.Parse(fields[1]).ToString();
						}
						else
						{
							if (fields[0] == "1")
							{
								result = "明るさ < " + int.Parse(fields[1]).ToString();
							}
							else
							{
								if (fields[0] == "2")
								{
									result = int.Parse(fields[1]).ToString() + "度より高い？";
								}
								else
								{
									if (fields[0] == "3")
									{
										result = int.Parse(fields[1]).ToString() + "度より低い？";
									}
									else
									{
										if (fields[0] == "4")
										{
											result = int.Parse(fields[1]).ToString() + "度と同じ？";
										}
										else
										{
											if (fields[0] == "5")
											{
												result = int.Parse(fields[1]).ToString() + "時" + int.Parse(fields[2]).ToString() + "分より前？";
											}
											else
											{
												if (fields[0] == "6")
												{
													result = int.Parse(fields[1]).ToString() + "時" + int.Parse(fields[2]).ToString() + "分より後？";
												}
												else
												{
													if (fields[0] == "7")
													{
														result = "外部信号がON？";
													}
													else
													{
														if (fields[0] == "8")
														{
															result = "外部信号がOFF？";
														}
														else
														{
                                                            if (fields[0] == "9")
                                                            {
                                                                result = "外部SWがON？";
                                                            }
                                                            else
                                                            {
                                                                if (fields[0] == "10")
                                                                {
                                                                    result = "外部SWがOFF？";
                                                                }
                                                                else
                                                                {
                                                                    if (fields[0] == "11")
                                                                    {
                                                                        result = "圧力センサがON？";
                                                                    }
                                                                    else
                                                                    {
                                                                        if (fields[0] == "12")
                                                                        {
                                                                            result = "圧力センサがOFF？";
                                                                        }
                                                                        else
                                                                        {
                                                                            if (fields[0] == "13")
                                                                            {
                                                                                result = "傾きセンサがON？";
                                                                            }
                                                                            else
                                                                            {
                                                                                if (fields[0] == "14")
                                                                                {
                                                                                    result = "傾きセンサがOFF？";
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (fields[0] == "15")
                                                                                    {
                                                                                        result = "赤外線センサがON？";
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (fields[0] == "16")
                                                                                        {
                                                                                            result = "赤外線センサがOFF？";
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (fields[0] == "17")
                                                                                            {
                                                                                                result = "磁気センサがON？";
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                result = "磁気センサがOFF？";
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					else
					{
						if (comname == "m_message_s")
						{
							if (fields[0] == "0")
							{
								result = "メッセージ送信";
							}
							else
							{
								// Sound numbers are stored from zero and shown from one, so Para
								// 1,2 gives 音3.
								result = "メッセージ送信(音" + (int.Parse(fields[1]) + 1).ToString() + ")";
							}
						}
						else
						{
							if (comname == "m_message_r")
							{
								result = "メッセージ表示";
							}
							else
							{
								if (comname == "m_message_ip_s")
								{
									if (fields[0] == "0")
									{
										// Only the fourth dot-separated part of the stored address
										// is shown, so fields[1] must contain at least three dots
										// or octets[3] throws.
										string[] octets = fields[1].Split(new char[]
										{
											'.'
										});
										result = "メッセージ送信(" + octets[3] + ")";
									}
									else
									{
										if (fields[0] == "1")
										{
											string[] octets = fields[1].Split(new char[]
											{
												'.'
											});
											result = "メッセージ送信( " + octets[3] + " , 音" + (int.Parse(fields[2]) + 1).ToString() + " )";
										}
										else
										{
											// Any code other than 0 or 1 is the group form, which
											// prints the third field as the group name.
											result = "グループ" + fields[2] + "に送信";
										}
									}
								}
								else
								{
									if (comname == "m_pass_s" || comname == "m_pass_r")
									{
										if (fields[0] == "0")
										{
											// The password text in the second field is shown
											// exactly as stored.
											result = "Pass " + fields[1];
										}
										else
										{
											if (fields[0] == "1")
											{
												result = "重要!!";
											}
											else
											{
												result = "確認画面表示";
											}
										}
									}
									else
									{
										if (comname == "m_loop_s")
										{
											if (fields[0] == "0")
											{
												// Code 0 is the loop start with its count, and any
												// other code is the loop end. Change_Image draws
												// these two cases with different icons.
												result = "繰り返し " + int.Parse(fields[1]).ToString() + "回";
											}
											else
											{
												result = "繰返終了";
											}
										}
										else
										{
											if (comname == "m_sound_r")
											{
												// Here the sound number is the first field itself,
												// shown one higher, so code 0 gives 音1.
												result = "音" + (int.Parse(fields[0]) + 1).ToString() + "を鳴らす ";
											}
											else
											{
												if (comname == "m_font_r" || comname == "m_font_s")
												{
													if (fields[0] == "0")
													{
														// Only the size form shows a value. The three color
														// forms show a fixed label.
														result = "フォント大きさ " + fields[1];
													}
													else
													{
														if (fields[0] == "1")
														{
															result = "フォントの色";
														}
														else
														{
															if (fields[0] == "2")
															{
																result = "画面背景色";
															}
															else
															{
																result = "文字背景色";
															}
														}
													}
												}
												else
												{
													if (comname == "m_wait_s" || comname == "m_wait_r")
													{
														if (fields[0] == "0")
														{
															// Unlike the other time captions, hour and minute
															// are printed as stored without int.Parse, so 07
															// stays 07.
															result = fields[1] + "時" + fields[2] + "分になるまで待ち";
														}
														else
														{
															if (fields[0] == "1")
															{
																result = "明るくなるまで停止 " + int.Parse(fields[1]).ToString();
															}
															else
															{
																if (fields[0] == "2")
																{
																	result = "暗くなるまで停止 " + int.Parse(fields[1]).ToString();
																}
																else
																{
																	if (fields[0] == "3")
																	{
																		result = int.Parse(fields[1]).ToString() + "度以上になるまで停止";
																	}
																	else
																	{
																		if (fields[0] == "4")
																		{
																			result = int.Parse(fields[1]).ToString() + "度以下になるまで停止";
																		}
																		else
																		{
																			result = "信号入力があるまで停止";
																		}
																	}
																}
															}
														}
													}
													else
													{
														if (comname == "m_if_s")
														{
															if (fields[0] == "0")
															{
																result = int.Parse(fields[1]).ToString() + "時" + int.Parse(fields[2]).ToString() + "分より前？";
															}
															else
															{
																if (fields[0] == "1")
																{
																	result = int.Parse(fields[1]).ToString() + "時" + int.Parse(fields[2]).ToString() + "分より後？";
																}
																else
																{
																	if (fields[0] == "2")
																	{
																		result = "重要？";
																	}
																	else
																	{
																		if (fields[0] == "3")
																		{
																			result = "重要でない？";
																		}
																		else
																		{
																			if (fields[0] == "4")
																			{
																				// Elapsed-minute captions add one to the stored
																				// value, so Para 4,9 reads as ten minutes.
																				result = (int.Parse(fields[1]) + 1).ToString() + "分経過した？";
																			}
																			else
																			{
																				if (fields[0] == "5")
																				{
																					result = (int.Parse(fields[1]) + 1).ToString() + "分経過してない？";
																				}
																				else
																				{
																					if (fields[0] == "6")
																					{
																						result = "明るさ > " + int.Parse(fields[1]).ToString();
																					}
																					else
																					{
																						if (fields[0] == "7")
																						{
																							result = "明るさ < " + int.Parse(fields[1]).ToString();
																						}
																						else
																						{
																							if (fields[0] == "8")
																							{
																								result = int.Parse(fields[1]).ToString() + "度より高い？";
																							}
																							else
																							{
																								if (fields[0] == "9")
																								{
																									result = int.Parse(fields[1]).ToString() + "度より低い？";
																								}
																								else
																								{
																									if (fields[0] == "10")
																									{
																										result = int.Parse(fields[1]).ToString() + "度と同じ？";
																									}
																									else
																									{
																										if (fields[0] == "11")
																										{
																											result = "外部信号がON？";
																										}
																										else
																										{
																											result = "外部信号がOFF？";
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
														else
														{
															if (comname == "m_if_r")
															{
																if (fields[0] == "0")
																{
																	result = int.Parse(fields[1]).ToString() + "時" + int.Parse(fields[2]).ToString() + "分より前？";
																}
																else
																{
																	if (fields[0] == "1")
																	{
																		result = int.Parse(fields[1]).ToString() + "時" + int.Parse(fields[2]).ToString() + "分より後？";
																	}
																	else
																	{
																		if (fields[0] == "2")
																		{
																			result = "重要？";
																		}
																		else
																		{
																			if (fields[0] == "3")
																			{
																				result = "重要でない？";
																			}
																			else
																			{
																				if (fields[0] == "4")
																				{
																					result = (int.Parse(fields[1]) + 1).ToString() + "分経過した？";
																				}
																				else
																				{
																					if (fields[0] == "5")
																					{
																						result = (int.Parse(fields[1]) + 1).ToString() + "分経過してない？";
																					}
																					else
																					{
																						if (fields[0] == "6")
																						{
																							// Codes 6 and 7 print the stored address text from
																							// the second field, followed by a question mark or
																							// by its negated form.
																							result = fields[1] + "？";
																						}
																						else
																						{
																							if (fields[0] == "7")
																							{
																								result = fields[1] + "でない？";
																							}
																							else
																							{
																								if (fields[0] == "8")
																								{
																									result = "エラーメッセージ？";
																								}
																								else
																								{
																									result = "エラーメッセージでない？";
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
															else
															{
																if (comname == "prog")
																{
																	// Path.GetFileName strips the folder, so only the
																	// file name from the program path in the second
																	// field appears.
																	result = System.IO.Path.GetFileName(fields[1]) + "を送る";
																}
																else
																{
																	if (comname == "prog_ip")
																	{
																		// Code 0 shows the last address part in parentheses,
																		// and any other code shows the group form. Both use
																		// the file name from the third field.
																		if (fields[0] == "0")
																		{
																			string[] octets = fields[1].Split(new char[]
																			{
																				'.'
																			});
																			result = System.IO.Path.GetFileName(fields[2]) + "を送る(" + octets[3] + ")";
																		}
																		else
																		{
																			string[] octets = fields[1].Split(new char[]
																			{
																				'.'
																			});
																			result = System.IO.Path.GetFileName(fields[2]) + "を送る(グループ)";
																		}
																	}
																	else
																	{
																		// Names not handled above, such as start and end,
																		// get an empty caption. Zukei_Output draws no
																		// caption for start and end blocks.
																		result = "";
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the icon path for block AC_NO of routine R_NO. The folder depends on whether
		/// activity-diagram mode is checked, and several command names share one icon. A name with
		/// no special case falls through to the folder plus name plus .gif, so a server block in
		/// color mode loads Color/server.gif. The file must exist, because Zukei_Output opens it
		/// with Image.FromFile.
		/// </summary>
		private string Change_Image(int R_NO, int AC_NO)
		{
			string commandName = this.Com_Info[R_NO, AC_NO].Command_Name;
			string folder;
			if (this.アクティビティ図ToolStripMenuItem.Checked)
			{
				// The path is built from the application's startup folder with forward slashes.
				folder = System.Windows.Forms.Application.StartupPath + "/Img/Icon/Fro/ZU/Activity/";
			}
			else
			{
				folder = System.Windows.Forms.Application.StartupPath + "/Img/Icon/Fro/ZU/Color/";
			}
			string result;
			if (commandName == "start" | commandName == "m_start_s" | commandName == "m_start_r")
			{
				result = folder + "start.gif";
			}
			else
			{
				if (commandName == "end" | commandName == "m_end_s" | commandName == "m_end_r")
				{
					result = folder + "end.gif";
				}
				else
				{
					if (commandName == "m_loop_s")
					{
						// Loop and font blocks pick their icon from the stored kind. A value of
						// "0" at position 1 gives the loop-start or font-size icon, and anything
						// else gives loop end or font color.
						if (MyFunction.CutData(this.Com_Info[R_NO, AC_NO].Para, 1, ',') == "0")
						{
							result = folder + "loop.gif";
						}
						else
						{
							result = folder + "endloop.gif";
						}
					}
					else
					{
						if (commandName == "m_font_s" || commandName == "m_font_r")
						{
							if (MyFunction.CutData(this.Com_Info[R_NO, AC_NO].Para, 1, ',') == "0")
							{
								result = folder + "m_font.gif";
							}
							else
							{
								result = folder + "m_fontcolor.gif";
							}
						}
						else
						{
							// Each of the wait and if names, in all three forms, shares one icon
							// per group.
							if (commandName == "wait" | commandName == "m_wait_s" | commandName == "m_wait_r")
							{
								result = folder + "wait.gif";
							}
							else
							{
								if (commandName == "if" | commandName == "m_if_s" | commandName == "m_if_r")
								{
									result = folder + "if.gif";
								}
								else
								{
									if (commandName == "m_pass_s" || commandName == "m_pass_r")
									{
										result = folder + "m_pass.gif";
									}
									else
									{
										if (commandName == "m_sound_r")
										{
											result = folder + "sound.gif";
										}
										else
										{
											// The message senders and receiver and both
											// program-send names share the message icon.
											if (commandName == "m_message_s" | commandName == "m_message_ip_s" | commandName == "m_message_r" | commandName == "prog" | commandName == "prog_ip")
											{
												result = folder + "m_message.gif";
											}
											else
											{
												result = folder + commandName + ".gif";
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Records which block was pressed and updates the selection in Click_No. It then decides
		/// from where the press lands inside the block whether to start a drag, a link from the
		/// bottom handle, or a second link from the right-hand handle.
		/// </summary>
		private void Drop_ImageMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The control name carries a 10-character prefix before the global image index.
			// Removing those 10 characters and subtracting Access_Routine * Max_Command_No gives
			// the block index within the current routine. For example, index 45 with
			// Max_Command_No 40 in routine 1 gives block 5.
			string imageNo = (sender as PictureBox).Name.Remove(0, 10);
			// The result goes into Access_Image_No, which Drop_ImageMouseMove reads for as long as
			// the button is held.
			this.Access_Image_No = int.Parse(imageNo) - this.Access_Routine * NetClient.Max_Command_No;
			// Click_No holds block numbers as strings. Pressing a block already in the selection
			// keeps the whole selection, so a drag moves every selected block together. Pressing
			// any other block replaces the selection with that block alone.
			if (this.Click_No.Count == 0)
			{
				this.Click_No.Add(this.Access_Image_No.ToString());
			}
			else
			{
				bool selected = false;
				foreach (string no in this.Click_No)
				{
					if (no == this.Access_Image_No.ToString())
					{
						selected = true;
						break;
					}
				}
				if (!selected)
				{
					this.Click_No.Clear();
					this.Click_No.Add(this.Access_Image_No.ToString());
				}
			}
			int x = this.Com_Info[this.Access_Routine, this.Access_Image_No].x;
			int y = this.Com_Info[this.Access_Routine, this.Access_Image_No].y;
			// The size is recomputed for the pressed block because the hit regions below are
			// measured from its width and height.
			this.graphic_width = this.Get_graphic_Width(this.Com_Info[this.Access_Routine, this.Access_Image_No].Command_Name, this.Com_Info[this.Access_Routine, this.Access_Image_No].Para);
			this.graphic_height = this.Get_graphic_Height(this.Com_Info[this.Access_Routine, this.Access_Image_No].Command_Name, this.Com_Info[this.Access_Routine, this.Access_Image_No].Para);
			// The 30-pixel-wide strip centred horizontally on the block, in its bottom
			// 20 pixels, starts an outgoing link. Any other press in this horizontal
			// band starts a drag. The x and y terms cancel on both sides, so the test is really on
			// e.X and e.Y alone.
			if (x + e.X > x + (int)Math.Floor(this.graphic_width / 2 + 0.5) - 15 && x + e.X < x + (int)Math.Floor(this.graphic_width / 2 + 0.5) + 15)
			{
				// The halving is integer division before the + 0.5, so a width of 120 or 121 both
				// give a centre of 60 and the strip accepts e.X from 46 to 74. The bottom band is
				// open at both ends, so with a height of 60 it accepts e.Y from 41 to 59.
				if (y + e.Y > y + this.graphic_height - 20 && y + e.Y < y + this.graphic_height)
				{
					// End blocks never start an outgoing link. A press on their bottom handle sets
					// no flag, so it starts no drag either.
					if (this.Com_Info[this.Access_Routine, this.Access_Image_No].Command_Name != "end" & this.Com_Info[this.Access_Routine, this.Access_Image_No].Command_Name != "m_end_s" & this.Com_Info[this.Access_Routine, this.Access_Image_No].Command_Name != "m_end_r")
					{
						// startX and startY are in panel coordinates: the block's stored position
						// plus the offset inside it.
						this.isLineStart = true;
						this.startX = x + e.X;
						this.startY = y + e.Y;
					}
				}
				else
				{
					// Dragpoint keeps the press offset inside the block, and each later move is
					// measured against it.
					this.isDraggable = true;
					this.Dragpoint.X = e.X;
					this.Dragpoint.Y = e.Y;
				}
			}
			else
			{
				// Outside the central strip, the right-hand handle is the last 20 pixels of width
				// within a 30-pixel band around the vertical middle. Only if-type blocks start a
				// second link there, flagged by isLineStart2. On other blocks a press on that
				// handle does nothing, while the rest of the right edge and every other area start
				// a drag.
				if (x + e.X > x + this.graphic_width - 20 && x + e.X < x + this.graphic_width)
				{
					if (y + e.Y > y + (int)Math.Floor(this.graphic_height / 2 + 0.5) - 15 && y + e.Y < y + (int)Math.Floor(this.graphic_height / 2 + 0.5) + 15)
					{
						if ((this.Com_Info[this.Access_Routine, this.Access_Image_No].Command_Name == "if" || this.Com_Info[this.Access_Routine, this.Access_Image_No].Command_Name == "m_if_s") || this.Com_Info[this.Access_Routine, this.Access_Image_No].Command_Name == "m_if_r")
						{
							this.isLineStart2 = true;
							this.startX = x + e.X;
							this.startY = y + e.Y;
						}
					}
					else
					{
						this.isDraggable = true;
						this.Dragpoint.X = e.X;
						this.Dragpoint.Y = e.Y;
					}
				}
				else
				{
					this.isDraggable = true;
					this.Dragpoint.X = e.X;
					this.Dragpoint.Y = e.Y;
				}
			}
		}
		private void Drop_ImageMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (this.isDraggable)
			{
				// Every selected block moves by the mouse offset from Dragpoint. The event's
				// coordinates are relative to the pressed control, which also moves, so each event
				// adds only the change since that control last moved. Left and Top are clamped at
				// 0, which keeps blocks from passing the panel's left or top edge.
				foreach (string no in this.Click_No)
				{
					this.Drop_Image[this.Access_Routine * NetClient.Max_Command_No + int.Parse(no)].Left += e.X - this.Dragpoint.X;
					if (this.Drop_Image[this.Access_Routine * NetClient.Max_Command_No + int.Parse(no)].Left < 0)
					{
						this.Drop_Image[this.Access_Routine * NetClient.Max_Command_No + int.Parse(no)].Left = 0;
					}
					this.Drop_Image[this.Access_Routine * NetClient.Max_Command_No + int.Parse(no)].Top += e.Y - this.Dragpoint.Y;
					if (this.Drop_Image[this.Access_Routine * NetClient.Max_Command_No + int.Parse(no)].Top < 0)
					{
						this.Drop_Image[this.Access_Routine * NetClient.Max_Command_No + int.Parse(no)].Top = 0;
					}
				}
			}
			// While a link is being drawn, its end point follows the mouse in panel coordinates.
			// The end point is built from the pressed block's stored x and y in Com_Info, not from
			// its current Left and Top.
			if (this.isLineStart || this.isLineStart2)
			{
				this.isLineEnd = true;
				this.endX = this.Com_Info[this.Access_Routine, this.Access_Image_No].x + e.X;
				this.endY = this.Com_Info[this.Access_Routine, this.Access_Image_No].y + e.Y;
				// The repaint is skipped while Jikko_Flag is set. Otherwise routine 0 refreshes
				// DropPanel and every other routine refreshes DropPanel_Recieve.
				if (!this.Jikko_Flag)
				{
					if (this.Access_Routine == 0)
					{
						this.DropPanel.Refresh();
					}
					else
					{
						this.DropPanel_Recieve.Refresh();
					}
				}
			}
		}
	}
}
