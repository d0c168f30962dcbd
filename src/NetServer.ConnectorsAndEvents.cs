/*
 * Draws the command flow chart on a panel and handles the editing events around it. Paint_Line
 * walks every command slot of the routine selected by Access_Routine in Com_Info and routes an
 * arrowed connector from each shape to the slots named in Next_No and Next_No2, using the shared
 * grfx surface and blackPen. Mouse handlers drag a rubber-band rectangle and gather the indices of
 * the shapes it touches into Click_No as strings, and Re_Paint outlines those shapes. The
 * parameter OK handler packs the editor controls into one comma-separated Para string for the
 * shape at Access_Image_No. Connect_Routine and Create_Share_List flatten the flow into START, one
 * line per command and END. The graphic_width and graphic_height fields are shared scratch values
 * that many of these methods overwrite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Text;

namespace MILANOR
{
    public partial class NetServer : Form
    {



        #region " 実体化の少ないメソッド "

        /// <summary>
        /// Botton入力値を処理する
        /// </summary>
        private int Get_Fro_Para_x(int DPWidth, int x, int gw, int scrollvalue)
        {
            // Keeps x when a box gw wide still fits between x and DPWidth, otherwise moves it left
            // by its own width. For example, with DPWidth 800 and gw 200, x 500 stays 500 because
            // 500 < 600, while x 650 becomes 450.
            if (x < (DPWidth - gw))
                return x;
            else
                return x - gw;
        }

        /// <summary>
        /// Botton入力値を処理する
        /// </summary>
        private int Get_Fro_Para_y(int DPHeight, int y, int gh, int scrollvalue)
        {
            // Places the box 40 pixels below y when it fits above the bottom edge, otherwise pins
            // its bottom to DPHeight. For example, with DPHeight 600 and gh 100, y 300 gives 340
            // because 300 < 460, while y 500 gives 500, which is 600 - 100.
            if (y < (DPHeight - gh - 40))
                return y + 40;
            else
                return DPHeight - gh;
        }

        /// <summary>
        /// 再描画
        /// </summary>
        private void Re_Paint()
        {
            // Wipes the whole surface, so connectors and selection outlines are drawn again from
            // Com_Info each time and nothing from the previous frame is kept.
            grfx.Clear(Color.FromArgb(230, 230, 250));

            //アクティビティ
            Paint_Line();

            //中ボタン移動
            if (Click_No.Count != 0)
            {
                // Selection outlines are drawn after the connectors, so they lie on top of any
                // line that crosses a selected shape.
                Draw_Com_Line();
            }
            // Refresh makes the panel run its Paint handler, which draws the rubber band or the
            // drag line over this surface.
            DropPanel.Refresh();
        }

        /// <summary>
        /// 線描画
        /// </summary>
        private void Paint_Line()
        {

            // Only the start cap is set once here. The end cap is set again for each connector
            // because the routing methods switch the shared pen to an arrowhead for the final
            // segment.
            blackPen.StartCap = LineCap.Round;
            int next;

            // The first pass draws the main link (Next_No) of every slot from 0 to Max_Command_No
            // - 1. Slots with an empty Next_No are skipped.
            for (int i = 0; i < Max_Command_No; i++)
            {
                blackPen.EndCap = LineCap.Round;
                // int.Parse below throws if Next_No holds text that is not a number. Unlike the
                // second pass, this pass does not skip a value of 0.
                if (string.IsNullOrEmpty(Com_Info[Access_Routine, i].Next_No) == false)
                {

                    next = int.Parse(Com_Info[Access_Routine, i].Next_No);

                    // These fields must hold the source shape's size before Coordinates_Paint is
                    // called, because Coordinates_Paint reads graphic_width to decide how to route
                    // the line.
                    graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                    graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);

                    // Only the width of the target is needed, because the line ends at the middle
                    // of the target's top edge.
                    int nextwidth = Get_graphic_Width(Com_Info[Access_Routine, next].Command_Name, Com_Info[Access_Routine, next].Para);

                    //始点および終点の座標取得
                    int X1 = Com_Info[Access_Routine, i].x + ((int)Math.Floor(graphic_width / 2 + 0.5));
                    int Y1 = Com_Info[Access_Routine, i].y + (graphic_height);
                    // The main link runs from the middle of the source's bottom edge to the middle
                    // of the target's top edge. nextwidth is an int, so the halving is integer
                    // division: a width of 51 gives 25, then 25.5, and Floor returns 25.
                    int X2 = Com_Info[Access_Routine, next].x + ((int)Math.Floor(nextwidth / 2 + 0.5));
                    int Y2 = Com_Info[Access_Routine, next].y;

                    //座標生成
                    Coordinates_Paint(i, next, X1, Y1, X2, Y2);
                }
            }

            // The second pass draws the alternative link (Next_No2). Here a value of "0" means no
            // link and is skipped.
            for (int i = 0; i < Max_Command_No; i++)
            {
                if (string.IsNullOrEmpty(Com_Info[Access_Routine, i].Next_No2) == false)
                {
                    next = int.Parse(Com_Info[Access_Routine, i].Next_No2);
                    if (next != 0)
                    {
                        blackPen.EndCap = LineCap.Round;

                        // graphic_width and graphic_height are set to the source shape again
                        // before Coordinates_Paint1, which reads graphic_height.
                        graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                        graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);

                        int nextwidth = Get_graphic_Width(Com_Info[Access_Routine, next].Command_Name, Com_Info[Access_Routine, next].Para);

                        //始点および終点の座標取得
                        int X1 = Com_Info[Access_Routine, i].x + ((graphic_width));
                        // The alternative link leaves from the middle of the source's right edge,
                        // at x + width and half the height down, and enters the target at the
                        // middle of its top edge.
                        int Y1 = Com_Info[Access_Routine, i].y + ((int)Math.Floor(graphic_height / 2 + 0.5));
                        int X2 = Com_Info[Access_Routine, next].x + ((int)Math.Floor(nextwidth / 2 + 0.5));
                        int Y2 = Com_Info[Access_Routine, next].y;

                        //座標生成
                        Coordinates_Paint1(i, next, X1, Y1, X2, Y2);
                    }
                }
            }
        }

        /// <summary>
        /// 座標生成
        /// </summary>
        private void Coordinates_Paint(int i, int next, int x1, int y1, int x2, int y2)
        {
            // Each entry holds one bend point as "x,y". The drawing loop stops at the first empty
            // entry, so a route uses 2, 4 or 6 points. The first test asks whether the target's
            // top lies less than 40 pixels below the source's bottom, which means the line cannot
            // simply drop straight down.
            string[] work = new string[6];
            //ロジック
            if (y2 < y1 + 40)
            {
                // The target starts below the source but by less than 40 pixels. When it is more
                // than 50 pixels to one side, the line drops 20, runs 60 pixels out toward that
                // side, goes to 20 above the target and then comes in. Otherwise it is a single
                // straight line.
                if (y2 > y1)
                {
                    if (x2 < x1 - 50)
                    {
                        work[0] = x1.ToString() + "," + y1.ToString();
                        work[1] = x1.ToString() + "," + (y1 + 20).ToString();
                        work[2] = (x1 - 60).ToString() + "," + (y1 + 20).ToString();
                        work[3] = (x1 - 60).ToString() + "," + (y2 - 20).ToString();
                        work[4] = x2.ToString() + "," + (y2 - 20).ToString();
                        work[5] = x2.ToString() + "," + y2.ToString();
                    }
                    else if (x2 > x1 + 50)
                    {
                        work[0] = (x1).ToString() + "," + (y1).ToString();
                        work[1] = (x1).ToString() + "," + (y1 + 20).ToString();
                        work[2] = (x1 + 60).ToString() + "," + (y1 + 20).ToString();
                        work[3] = (x1 + 60).ToString() + "," + (y2 - 20).ToString();
                        work[4] = x2.ToString() + "," + (y2 - 20).ToString();
                        work[5] = x2.ToString() + "," + y2.ToString();
                    }
                    else
                    {
                        // Targets within 50 pixels horizontally get a direct two-point line, and
                        // the remaining entries are blanked so the loop stops after one segment.
                        work[0] = x1.ToString() + "," + y1.ToString();
                        work[1] = x2.ToString() + "," + y2.ToString();
                        work[2] = "";
                        work[3] = "";
                        work[4] = "";
                        work[5] = "";
                    }
                }
                else
                {
                    // The target is level with or above the source's bottom, so the line must loop
                    // out to one side. This test asks whether the horizontal gap is larger than
                    // half of the source's width, which is the current graphic_width.
                    if (Math.Abs(x2 - x1) > (int)(Math.Floor(graphic_width / 2 + 0.5)))
                    {
                        if (x2 > x1)
                        {
                            // A source whose x is below 65 loops to the right (x1 + 60) rather
                            // than to the left, so the detour is not placed at x1 - 60 close to
                            // the panel's left edge.
                            if (Com_Info[Access_Routine, i].x < 65)
                            {
                                work[0] = x1.ToString() + "," + y1.ToString();
                                work[1] = x1.ToString() + "," + (y1 + 20).ToString();
                                work[2] = (x1 + 60).ToString() + "," + (y1 + 20).ToString();
                                work[3] = (x1 + 60).ToString() + "," + (y2 - 20).ToString();
                                work[4] = x2.ToString() + "," + (y2 - 20).ToString();
                                work[5] = x2.ToString() + "," + y2.ToString();
                            }
                            else
                            {
                                work[0] = x1.ToString() + "," + y1.ToString();
                                work[1] = x1.ToString() + "," + (y1 + 20).ToString();
                                work[2] = (x1 - 60).ToString() + "," + (y1 + 20).ToString();
                                work[3] = (x1 - 60).ToString() + "," + (y2 - 20).ToString();
                                work[4] = x2.ToString() + "," + (y2 - 20).ToString();
                                work[5] = x2.ToString() + "," + y2.ToString();
                            }
                        }
                        else
                        {
                            // A target to the left, or at the same x, is reached by looping around
                            // the right side.
                            work[0] = x1.ToString() + "," + y1.ToString();
                            work[1] = x1.ToString() + "," + (y1 + 20).ToString();
                            work[2] = (x1 + 60).ToString() + "," + (y1 + 20).ToString();
                            work[3] = (x1 + 60).ToString() + "," + (y2 - 20).ToString();
                            work[4] = x2.ToString() + "," + (y2 - 20).ToString();
                            work[5] = x2.ToString() + "," + y2.ToString();
                        }
                    }
                    else
                    {
                        // When the target sits nearly straight above, the loop goes to the side
                        // opposite the target: left when the target is slightly to the right,
                        // right otherwise.
                        if (x2 > x1)
                        {
                            work[0] = x1.ToString() + "," + y1.ToString();
                            work[1] = x1.ToString() + "," + (y1 + 20).ToString();
                            work[2] = (x1 - 60).ToString() + "," + (y1 + 20).ToString();
                            work[3] = (x1 - 60).ToString() + "," + (y2 - 20).ToString();
                            work[4] = x2.ToString() + "," + (y2 - 20).ToString();
                            work[5] = x2.ToString() + "," + y2.ToString();
                        }
                        else
                        {
                            work[0] = x1.ToString() + "," + y1.ToString();
                            work[1] = x1.ToString() + "," + (y1 + 20).ToString();
                            work[2] = (x1 + 60).ToString() + "," + (y1 + 20).ToString();
                            work[3] = (x1 + 60).ToString() + "," + (y2 - 20).ToString();
                            work[4] = x2.ToString() + "," + (y2 - 20).ToString();
                            work[5] = x2.ToString() + "," + y2.ToString();
                        }
                    }
                }
            }
            else
            {
                // The target is at least 40 pixels lower. An offset of more than 25 pixels either
                // way gives an elbow: down to 20 above the target, across, then down. Anything
                // closer is drawn as one straight line.
                if (x1 + 25 < x2 || x1 - 25 > x2)
                {
                    work[0] = x1.ToString() + "," + y1.ToString();
                    work[1] = x1.ToString() + "," + (y2 - 20).ToString();
                    work[2] = x2.ToString() + "," + (y2 - 20).ToString();
                    work[3] = x2.ToString() + "," + y2.ToString();
                    work[4] = "";
                    work[5] = "";
                }
                else
                {
                    work[0] = x1.ToString() + "," + y1.ToString();
                    work[1] = x2.ToString() + "," + y2.ToString();
                    work[2] = "";
                    work[3] = "";
                    work[4] = "";
                    work[5] = "";
                }
            }

            // Draws one segment per pair of consecutive points. j stops at Length - 2 because j +
            // 1 must still index a point.
            for (int j = 0; j < work.Length - 1; j++)
            {
                string[] work1;
                string[] work2;

                // An empty entry marks the end of the route, so segments past it are never drawn.
                if (work[j + 1] == "")
                {
                    break;
                }

                work1 = work[j].Split(',');
                work2 = work[j + 1].Split(',');

                // The arrowhead is attached only when the segment about to be drawn is the last
                // one. That is either the final pair of the full array or the pair followed by an
                // empty entry, so only the segment that enters the target gets the arrow.
                if (j == work.Length - 2)
                {
                    blackPen.CustomEndCap = new AdjustableArrowCap(5, 5);
                }
                else
                {
                    if (work[j + 2] == "")
                    {
                        blackPen.CustomEndCap = new AdjustableArrowCap(5, 5);
                    }
                }

                // The points were built as strings and are split and parsed back to ints here.
                // Negative coordinates such as x1 - 60 parse back correctly.
                grfx.DrawLine(blackPen, int.Parse(work1[0]), int.Parse(work1[1]), int.Parse(work2[0]), int.Parse(work2[1]));
            }
        }

        /// <summary>
        /// 座標生成
        /// </summary>
        private void Coordinates_Paint1(int i, int next, int x1, int y1, int x2, int y2)
        {
            // Routes the alternative link that leaves the source's right side. Up to 7 points are
            // needed for the longest detour. The outer test asks whether the target's top lies
            // less than 25 pixels below the exit point.
            string[] work = new string[7];

            //ロジック
            if (y2 < y1 + 25)
            {
                // When the target is more than 30 pixels to the left, the line steps 20 right,
                // moves vertically to 20 above the target, crosses left and drops in.
                if (x2 < x1 - 30)
                {
                    work[0] = x1.ToString() + "," + y1.ToString();
                    work[1] = (x1 + 20).ToString() + "," + y1.ToString();
                    work[2] = (x1 + 20).ToString() + "," + (y2 - 20).ToString();
                    work[3] = x2.ToString() + "," + (y2 - 20).ToString();
                    work[4] = x2.ToString() + "," + y2.ToString();
                    work[5] = "";
                    work[6] = "";
                }
                else if (x2 > x1 + 55)
                {
                    // X is the middle point between x1 and x2 - 50, in integer division. For
                    // example, x1 100 and x2 200 give (150 - 100) / 2 = 25, so the vertical leg
                    // runs at X = 125.
                    int X = x1 + (int)(Math.Floor(((x2 - 50) - x1) / 2 + 0.5));
                    work[0] = x1.ToString() + "," + y1.ToString();
                    work[1] = X.ToString() + "," + y1.ToString();
                    work[2] = X.ToString() + "," + (y2 - 20).ToString();
                    work[3] = x2.ToString() + "," + (y2 - 20).ToString();
                    work[4] = x2.ToString() + "," + y2.ToString();
                    work[5] = "";
                    work[6] = "";
                }
                else
                {
                    // For targets that are nearly in line horizontally, the line loops right, then
                    // runs horizontally at Y, then goes back to 60 pixels left of the target. Y
                    // uses the current graphic_height, which is the source's height. For example,
                    // with y1 100, y2 80 and height 30, (75 - 130) / 2 truncates to -27, Floor
                    // leaves -27, and Y = 80 + 30 - 27 = 83.
                    int Y = y2 + this.graphic_height + (int)(Math.Floor(((y1 - 25) - (y2 + 50)) / 2 + 0.5));
                    work[0] = x1.ToString() + "," + y1.ToString();
                    work[1] = (x1 + 20).ToString() + "," + y1.ToString();
                    work[2] = (x1 + 20).ToString() + "," + Y.ToString();
                    work[3] = (x2 - 60).ToString() + "," + Y.ToString();
                    work[4] = (x2 - 60).ToString() + "," + (y2 - 20).ToString();
                    work[5] = x2.ToString() + "," + (y2 - 20).ToString();
                    work[6] = x2.ToString() + "," + y2.ToString();
                }
            }
            else
            {
                // The target is clearly lower. When x2 is not more than 20 pixels right of the
                // exit, the line steps 20 right first so it clears the source before turning
                // toward the target.
                if (x2 <= x1 + 20)
                {
                    work[0] = x1.ToString() + "," + y1.ToString();
                    work[1] = (x1 + 20).ToString() + "," + y1.ToString();
                    work[2] = (x1 + 20).ToString() + "," + (y2 - 20).ToString();
                    work[3] = x2.ToString() + "," + (y2 - 20).ToString();
                    work[4] = x2.ToString() + "," + y2.ToString();
                    work[5] = "";
                    work[6] = "";
                }
                else
                {
                    // Otherwise the line is a simple L: across at the exit height to x2, then down
                    // into the target.
                    work[0] = x1.ToString() + "," + y1.ToString();
                    work[1] = x2.ToString() + "," + y1.ToString();
                    work[2] = x2.ToString() + "," + y2.ToString();
                    work[3] = "";
                    work[4] = "";
                    work[5] = "";
                    work[6] = "";
                }
            }

            // Same segment loop as in Coordinates_Paint: it stops at the first empty point, and
            // only the final segment gets the arrowhead.
            for (int j = 0; j < work.Length - 1; j++)
            {

                string[] work1;
                string[] work2;

                if (work[j + 1] == "")
                {
                    break;
                }

                work1 = work[j].Split(',');
                work2 = work[j + 1].Split(',');

                if (j == work.Length - 2)
                {
                    blackPen.CustomEndCap = new AdjustableArrowCap(5, 5);
                }
                else
                {
                    if (work[j + 2] == "")
                    {
                        blackPen.CustomEndCap = new AdjustableArrowCap(5, 5);
                    }
                }
                grfx.DrawLine(blackPen, int.Parse(work1[0]), int.Parse(work1[1]), int.Parse(work2[0]), int.Parse(work2[1]));
            }
        }

        /// <summary>
        /// コマンド線描画
        /// </summary>
        private void Draw_Com_Line()
        {
            // The outline pen is created for this call and disposed at the end, unlike the shared
            // blackPen.
            Pen selectPen = new Pen(Color.Aqua, 3F);

            if (Click_No.Count != -1)
            {
                foreach (string number in Click_No)
                {

                    // Click_No stores slot indices as strings and each one is parsed on every use.
                    // A non-numeric entry would make int.Parse throw.
                    graphic_width = Get_graphic_Width(Com_Info[Access_Routine, int.Parse(number)].Command_Name, Com_Info[Access_Routine, int.Parse(number)].Para);
                    graphic_height = Get_graphic_Height(Com_Info[Access_Routine, int.Parse(number)].Command_Name, Com_Info[Access_Routine, int.Parse(number)].Para);

                    // The outline sits 2 pixels outside the shape on the left and top, and is 3
                    // pixels larger than the shape, so it frames the shape without covering its
                    // edge.
                    grfx.DrawRectangle(selectPen, Com_Info[Access_Routine, int.Parse(number)].x - 2, Com_Info[Access_Routine, int.Parse(number)].y - 2, (this.graphic_width + 3), (this.graphic_height + 3));

                }
            }
            selectPen.Dispose();
        }

        #endregion  " 実体化の少ないメソッド "

        #region "イベント処理"

        /// <summary>
        /// 描画
        /// </summary>
        private void DropPanel_Paint(object sender, PaintEventArgs e)
        {
            // Paint draws only the drag overlay. Nothing is drawn unless a rectangle drag or a
            // line is in progress.
            if (isLineEnd == false && tankei_isLineEnd == false)
                return;

            Graphics g = e.Graphics;
            // During a rubber-band drag, the rectangle uses the normalised corners sX,sY and
            // eX,eY, so its width and height are never negative.
            if (tankei_isLineStart == true)
            {
                Pen drawRectanglePen = new Pen(Color.Gray, 1F);
                drawRectanglePen.DashStyle = DashStyle.DashDot;
                e.Graphics.DrawRectangle(drawRectanglePen, sX, sY, eX - sX, eY - sY);
                drawRectanglePen.Dispose();
            }
            else
            {
                // Outside a rectangle drag, the overlay is a straight line from startX,startY to
                // endX,endY drawn with the shared pen.
                g.DrawLine(blackPen, startX, startY, endX, endY);
            }
        }

        /// <summary>
        /// マウスボタンが押された
        /// </summary>
        private void DropPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // All four corners collapse to the press point for every button, so an old rectangle
            // cannot reappear before the mouse moves.
            sX = e.X;
            eX = e.X;
            sY = e.Y;
            eY = e.Y;

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // A left click on empty canvas closes any open parameter editor without saving,
                // and -1 marks that no editor is open.
                if (Delete_Compornent_No != -1)
                {
                    Dispose_Parameter();
                    Dispose_Combo();
                    Delete_Compornent_No = -1;
                }

                // Only the left button starts a rubber-band selection. Right or middle presses
                // leave tankei_isLineStart unchanged.
                tankei_startX = e.X;
                tankei_startY = e.Y;
                tankei_isLineStart = true;

                #region 移動機能の為
                // Pressing clears the current selection, and Focus gives the panel keyboard input
                // for moving selected shapes.
                Click_No.Clear();
                DropPanel.Refresh();
                DropPanel.Focus();
                #endregion 移動機能の為

            }
        }

        /// <summary>
        /// マウスの移動
        /// </summary>
        private void DropPanel_MouseMove(object sender, MouseEventArgs e)
        {

            // While dragging, the start point and the current point are ordered so that sX ≤ eX
            // and sY ≤ eY whichever way the mouse moves. For example, a drag from (200,50) to
            // (120,90) gives sX 120, eX 200, sY 50 and eY 90.
            if (tankei_isLineStart == true)
            {
                tankei_endX = e.X;
                tankei_endY = e.Y;
                tankei_isLineEnd = true;

                // X and Y are ordered separately, so a drag toward the upper left still yields a
                // valid rectangle.
                if (tankei_startX > tankei_endX)
                {
                    sX = tankei_endX;
                    eX = tankei_startX;
                }
                else
                {
                    sX = tankei_startX;
                    eX = tankei_endX;

                }
                if (tankei_startY > tankei_endY)
                {
                    sY = tankei_endY;
                    eY = tankei_startY;
                }
                else
                {
                    sY = tankei_startY;
                    eY = tankei_endY;
                }
            }
            // The panel is refreshed on every mouse move, even when no drag is in progress.
            DropPanel.Refresh();
        }

        /// <summary>
        /// マウスボタンが離された
        /// </summary>
        private void DropPanel_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing after a rubber-band drag replaces the selection with every shape that
            // overlaps the rectangle.
            if (tankei_isLineStart == true)
            {
                Click_No.Clear();
                tankei_isLineStart = false;
                tankei_isLineEnd = false;
                // Slots with a negative x or no command name are treated as empty and are never
                // selected.
                for (int i = 0; i < Max_Command_No; i++)
                {
                    if (Com_Info[Access_Routine, i].x < 0 || string.IsNullOrEmpty(Com_Info[Access_Routine, i].Command_Name) == true)
                    {
                        continue;
                    }
                    else
                    {
                        graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                        graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);

                        // This is a strict overlap test, so touching counts but full containment
                        // is not required. For example, a shape at x 100 with width 40 spans 100
                        // to 140; a rectangle with sX 130 and eX 200 selects it because 140 > 130
                        // and 100 < 200.
                        if (Com_Info[Access_Routine, i].x + graphic_width > sX && Com_Info[Access_Routine, i].x < eX)
                        {
                            if (Com_Info[Access_Routine, i].y + graphic_height > sY && Com_Info[Access_Routine, i].y < eY)
                            {
                                Click_No.Add(i.ToString());
                            }
                        }
                    }
                }
                // Re_Paint redraws the connectors together with outlines for the new Click_No
                // entries.
                Re_Paint();
            }
        }

        /// <summary>
        /// IPEdit 入力制限
        /// </summary>
        private void IP_Edit_keypress(object sender, KeyPressEventArgs e)
        {
            //0（30）～9（39）（文字列の0～9） ・ ←（8） 以外のキー入力が無効になる
            if ((e.KeyChar < 48 || 57 < e.KeyChar)
                && e.KeyChar != 8)
            {
                //入力された文字が数字以外の場合は無視する
                e.Handled = true;
            }
        }

        /// <summary>
        /// 参照ボタンクリック
        /// </summary>
        private void Para_Button0_click(object sender, EventArgs e)
        {
            // Clearing FileName stops the dialog from reopening with the previous path selected.
            openFileDialog1.FileName = "";
            openFileDialog1.Filter = "SF-16ファイル(*.sf16)|*.sf16";

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The extension comparison is an exact, case-sensitive string match, so a name
                // ending in ".SF16" is refused here.
                if (Path.GetExtension(openFileDialog1.FileName) != ".sf16")
                {
                    MessageBox.Show("指定したファイルを選択する事が出来ません。ファイル名を確認して下さい。", "エラー", MessageBoxButtons.OK);
                }
                else
                {
                    //判定プログラム
                    string[] checkList = File.ReadAllLines(openFileDialog1.FileName, System.Text.Encoding.Default);
                    // A file is accepted as soon as any line equals exactly "SEND". Leading or
                    // trailing spaces on that line make it fail the test.
                    for (int i = 0; i < checkList.Length; i++)
                    {
                        // The first matching line puts the chosen path into the first parameter
                        // text box and ends the handler, so the error message is not shown.
                        if (checkList[i] == "SEND")
                        {
                            Para_Edit[0].Text = openFileDialog1.FileName;
                            return;
                        }
                    }
                    // This message appears only when the file was read and no line matched.
                    MessageBox.Show("指定したファイルを選択する事が出来ません。プログラム内容を確認して下さい。" + Environment.NewLine + "(プログラム内容が間違っているか旧バージョンのソフトで保存されています。)", "エラー", MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// コンボボックス　値変更
        /// </summary>
        private void Command_Kind_Combo_Changed(object sender, EventArgs e)
        {
            //パラメータ削除
            Dispose_Parameter();
            //パラメータ作成
            Create_Parameter(Access_Image_No);
        }

        /// <summary>
        /// パラメータ設定OKボタンクリックイベント
        /// </summary>
        private void OK_Button_Click(object sender, EventArgs e)
        {

            //Undo用リスト追加
            Undo_List.Add(
                "3=" + Com_Info[Access_Routine, Access_Image_No].No.ToString()
                + "-" + Com_Info[Access_Routine, Access_Image_No].Command_Name
                + "-" + Com_Info[Access_Routine, Access_Image_No].x.ToString()
                + "-" + Com_Info[Access_Routine, Access_Image_No].y.ToString()
                + "-" + Com_Info[Access_Routine, Access_Image_No].Before_No
                + "-" + Com_Info[Access_Routine, Access_Image_No].Next_No
                + "-" + Com_Info[Access_Routine, Access_Image_No].Next_No2
                + "-" + Com_Info[Access_Routine, Access_Image_No].Para);

            //リスト調整
            UndoList_Adjust();

            //パラメータ生成
            string paraString = "";

            // The entry that was just added to the undo list holds the shape's values before this
            // edit, so an undo restores the old Para.
            string commandName = Com_Info[Access_Routine, Access_Image_No].Command_Name;

            MyFunction Ano_Function = new MyFunction();
            // paracount depends on the command, mapped by Get_ComNo, and on the selected kind. It
            // decides how many Para_Edit or Para_ClockCombo controls are read and how many ",0"
            // fillers are added at the end.
            int paracount = Ano_Function.Get_Para_Count(Get_ComNo(commandName), this.Command_Kind_Combo.SelectedIndex);

            // Para always starts with the selected kind index. The branches below compare that
            // text, such as "7", to decide which controls to read.
            paraString = this.Command_Kind_Combo.SelectedIndex.ToString();

            // For m_message, kinds 1 to 6 add one text value and kind 7 adds an IP address. Other
            // kinds store only the index and the padding.
            if (commandName == "m_message")
            {
                if ((paraString == "1") || (paraString == "2") || (paraString == "3") || (paraString == "4") || (paraString == "5") || (paraString == "6"))
                {
                    Control[] Controls = this.Controls.Find("Para_Edit0", true);

                    if (Controls.Length != 0)
                    {
                        paraString = paraString + "," + ((TextBox)Controls[0]).Text;
                    }
                }
                else if (paraString == "7")
                {
                    string IP_str = "";
                    for (int i = 0; i < 4; i++)
                    {
                        // An empty octet is refused: the editor stays open and Para is not
                        // changed, so no address like "192..1.2" is stored.
                        if (IP_Edit[i].Text == "")
                        {
                            MessageBox.Show("IPアドレスが設定されておりません。", "エラー", MessageBoxButtons.OK);
                            return;
                        }
                        IP_str += IP_Edit[i].Text;
                        if (i < 3)
                        {
                            IP_str += ".";
                        }
                    }
                    paraString = paraString + "," + IP_str;
                }
            }

            // For client, kind 0 appends each file path box in order and kind 2 appends a single
            // text value.
            if (commandName == "client")
            {
                if (paraString == "0")
                {
                    for (int i = 0; i < paracount; i++)
                    {
                        Control[] Controls = this.Controls.Find("Para_Edit" + i.ToString(), true);
                        if (Controls.Length != 0)
                        {
                            if (((TextBox)Controls[0]).Text == "")
                            {
                                MessageBox.Show("送信するファイルが設定されておりません。", "エラー", MessageBoxButtons.OK);
                            }
                            paraString = paraString + "," + ((TextBox)Controls[0]).Text;
                        }
                    }
                }
                else if (paraString == "2")
                {
                    Control[] Controls = this.Controls.Find("Para_Edit0", true);

                    if (Controls.Length != 0)
                    {
                        paraString = paraString + "," + ((TextBox)Controls[0]).Text;
                    }
                }
            }
            else if (commandName == "client_ip")
            {
                // Kind 3 stores only the index. Every other client_ip kind first requires the full
                // IP address, then adds kind-specific values after it.
                if (paraString != "3")
                {
                    string IP_str = "";
                    for (int i = 0; i < 4; i++)
                    {
                        if (IP_Edit[i].Text == "")
                        {
                            MessageBox.Show("IPアドレスが設定されておりません。", "エラー", MessageBoxButtons.OK);
                            return;
                        }
                        IP_str += IP_Edit[i].Text;
                        if (i < 3)
                        {
                            IP_str += ".";
                        }
                    }

                    // Kind 0 writes the IP before each path box. Kind 2 writes the IP and one text
                    // value. Any other kind writes only the IP.
                    if (paraString == "0")
                    {
                        for (int i = 0; i < paracount; i++)
                        {
                            Control[] Controls = this.Controls.Find("Para_Edit" + i.ToString(), true);
                            if (Controls.Length != 0)
                            {
                                if (((TextBox)Controls[0]).Text == "")
                                {
                                    MessageBox.Show("送信するファイルが設定されておりません。", "エラー", MessageBoxButtons.OK);
                                }
                                paraString = paraString + "," + IP_str + "," + ((TextBox)Controls[0]).Text;
                            }
                        }
                    }
                    else if (paraString == "2")
                    {
                        Control[] Controls = this.Controls.Find("Para_Edit0", true);
                        if (Controls.Length != 0)
                        {
                            paraString = paraString + "," + IP_str + "," + ((TextBox)Controls[0]).Text;
                        }
                    }
                    else
                    {
                        paraString = paraString + "," + IP_str;
                    }
                }
            }
            else if (commandName == "client_g")
            {
                // client_g does the same as client_ip but uses a group list instead of one
                // address. Kind 3 stores only the index.
                if (paraString != "3")
                {
                    string Group_str = "";

                    // The group list is found by the control name "IP_List". If no such control
                    // exists, Group_str stays empty.
                    Control[] Controls = this.Controls.Find("IP_List", true);
                    if (Controls.Length != 0)
                    {
                        if (((ListView)Controls[0]).Items.Count == 0)
                        {
                            MessageBox.Show("グループが設定されておりません。", "エラー", MessageBoxButtons.OK);
                        }

                        // Item texts are joined with "/" and no trailing separator, for example
                        // items A, B, C give "A/B/C". Because "/" is used, the list stays a single
                        // comma-separated field of Para.
                        for (int i = 0; i < ((ListView)Controls[0]).Items.Count; i++)
                        {
                            if (i == ((ListView)Controls[0]).Items.Count - 1)
                            {
                                Group_str += ((ListView)Controls[0]).Items[i].Text;
                            }
                            else
                            {
                                Group_str = Group_str + ((ListView)Controls[0]).Items[i].Text + "/";
                            }
                        }
                    }

                    // Kind 0 writes the group before each path box, kind 2 writes the group and
                    // one text value, and any other kind writes only the group.
                    if (paraString == "0")
                    {
                        for (int i = 0; i < paracount; i++)
                        {
                            Control[] Controls1 = this.Controls.Find("Para_Edit" + i.ToString(), true);
                            if (Controls1.Length != 0)
                            {
                                if (((TextBox)Controls1[0]).Text == "")
                                {
                                    MessageBox.Show("送信するファイルが設定されておりません。", "エラー", MessageBoxButtons.OK);
                                }
                                paraString = paraString + "," + Group_str + "," + ((TextBox)Controls1[0]).Text;
                            }
                        }
                    }
                    else if (paraString == "2")
                    {
                        Control[] Controls2 = this.Controls.Find("Para_Edit0", true);
                        if (Controls2.Length != 0)
                        {
                            paraString = paraString + "," + Group_str + "," + ((TextBox)Controls2[0]).Text;
                        }
                    }
                    else
                    {
                        paraString = paraString + "," + Group_str;
                    }
                }
            }
            else if (commandName == "m_pass")
            {
                // m_pass always appends the first parameter box when it exists, whatever kind is
                // selected.
                Control[] Controls = this.Controls.Find("Para_Edit0", true);
                if (Controls.Length != 0)
                {
                    paraString = paraString + "," + ((TextBox)Controls[0]).Text;
                }
            }
            else if (commandName == "m_if")
            {
                // m_if kinds come in pairs that read the same input. Kinds 4 and 5 store combo
                // selections as indices, and kinds 8 to 11 and 18 to 19 store one text value.
                if ((paraString == "4") || (paraString == "5"))
                {
                    for (int i = 0; i < paracount; i++)
                    {
                        Control[] Controls = this.Controls.Find("Para_ClockCombo" + i.ToString(), true);
                        if (Controls.Length != 0)
                        {
                            paraString = paraString + "," + ((ComboBox)Controls[0]).SelectedIndex.ToString();
                        }
                    }
                }
                else if ((paraString == "8") || (paraString == "9"))
                {
                    Control[] Controls = this.Controls.Find("Para_Edit0", true);
                    if (Controls.Length != 0)
                    {
                        paraString = paraString + "," + ((TextBox)Controls[0]).Text;
                    }
                }
                else if ((paraString == "10") || (paraString == "11"))
                {
                    Control[] Controls = this.Controls.Find("Para_Edit0", true);
                    if (Controls.Length != 0)
                    {
                        paraString = paraString + "," + ((TextBox)Controls[0]).Text;
                    }
                }
                else if ((paraString == "14") || (paraString == "15"))
                {
                    // Kinds 14 and 15 look up the octet boxes by the names IP_Edit0 to IP_Edit3
                    // instead of using the IP_Edit array. An empty octet stops the save.
                    string IP_Str = "";

                    for (int i = 0; i < 4; i++)
                    {
                        Control[] IPControls = this.Controls.Find("IP_Edit" + i.ToString(), true);
                        if (IPControls.Length != 0)
                        {
                            if (((TextBox)IPControls[0]).Text == "")
                            {
                                MessageBox.Show("IPアドレスが設定されておりません。", "エラー", MessageBoxButtons.OK);
                                return;
                            }
                            if (i == 0)
                            {
                                IP_Str += ((TextBox)IPControls[0]).Text;
                            }
                            else
                            {
                                IP_Str = IP_Str + "." + ((TextBox)IPControls[0]).Text;
                            }
                        }
                    }
                    paraString = paraString + "," + IP_Str;
                }
                else if ((paraString == "18") || (paraString == "19"))
                {
                    Control[] Controls = this.Controls.Find("Para_Edit0", true);
                    if (Controls.Length != 0)
                    {
                        paraString = paraString + "," + ((TextBox)Controls[0]).Text;
                    }
                }
            }

            // Para is padded with ",0" for each of the 5 - paracount unused slots. For example, if
            // paracount is 1 for m_pass with text "abc", the result is "0,abc,0,0,0,0". When
            // paracount is 5 or more, nothing is added.
            for (int i = 0; i < (5 - paracount); i++)
            {
                paraString += ",0";
            }

            // Para is written before the editor is torn down and before Zukei_Output is called for
            // the same index, so that call sees the new value.
            Com_Info[Access_Routine, Access_Image_No].Para = paraString;

            //パラメータ削除
            Dispose_Parameter();
            // Both editor panels are removed and -1 marks that no editor is open, matching the
            // check made on mouse down.
            Dispose_Combo();
            Delete_Compornent_No = -1;
            Zukei_Output(Access_Image_No);

            Click_No.Clear();
            panel1.Focus();
        }
        /// <summary>
        /// [メニュー] セットボタンが押されました
        /// </summary>
        private void セットtoolStripMenuItem8_Click(object sender, EventArgs e)
        {
            // Program_Check(0) sets BackFlowBool, which is read right after. When it is true, the
            // program is not loaded.
            Program_Check(0);
            if (BackFlowBool)
            {
                MessageBox.Show(this, "プログラムが終了しない可能性があります。全ての処理が終了命令になるようにプログラムして下さい。", "エラー",
                      MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                // Clear empties the old list object before the field is replaced, so any other
                // holder of the old reference sees it empty.
                Command_List.Clear();
                Command_List = Create_Data_List();

                // Writes a three-line banner to the log, so each load of the program can be told
                // apart in the log.
                Log_Add("----------------");
                Log_Add("プログラムセット");
                Log_Add("----------------");

            }
        }
        /// <summary>
        /// [設定]起動準備OKボタンが押されました
        /// </summary>
        private void Portbtn_Click(object sender, EventArgs e)
        {
            // A port that is not a number from 0 to 65535 is refused and the panel stays open.
            // The socket is re-listened only when the port actually changes.
            int port;
            if (!int.TryParse(this.textBox5.Text, out port) || port < System.Net.IPEndPoint.MinPort || port > System.Net.IPEndPoint.MaxPort)
            {
                MessageBox.Show("ポート番号が正しく設定されていません。", "エラー", MessageBoxButtons.OK);
                return;
            }
            // The text has already passed TryParse and the range check above, so this second parse
            // cannot fail.
            if (MYPORT != int.Parse(this.textBox5.Text))
            {
                MYPORT = int.Parse(this.textBox5.Text);
                server.Listen(MYPORT);
            }
            // The log path is copied as typed. Nothing here checks that it exists.
            if (logpathtextBox.Text != log_path_St) log_path_St = logpathtextBox.Text;

            // The settings panel closes only after a valid port, so an error leaves it open for
            // correction.
            this.setupPanel.Visible = false;
        }

        /// <summary>
        /// 設定menu
        /// </summary>
        private void 設定toolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Centres the panel on the form, rounding half up, then shifts it by panel1's
            // position. For example, a form width of 800 and a panel width of 301 give 499 / 2 =
            // 249.5, which becomes 250 before panel1.Left is subtracted.
            setupPanel.Left = ((int)Math.Floor(((this.Width - setupPanel.Width) / 2d) + 0.5)) - panel1.Left;
            setupPanel.Top = ((int)Math.Floor(((this.Height - setupPanel.Height) / 2d) + 0.5)) - panel1.Top;
            setupPanel.Visible = true;
        }

        /// <summary>
        /// アクティビティ図作成
        /// </summary>
        private void アクティビティ図ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The drop images are removed and rebuilt before Re_Paint, so the connectors are drawn
            // against the new shapes.
            Drop_Image_Dispose();
            Drop_Image_Create();
            Re_Paint();
        }
        /// <summary>
        /// p1用
        /// </summary>
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // When _peopleCount is "5" or "6", tabs 1 and 2 of this control cannot be selected.
            // This is a string comparison, so a numeric 5 stored in another form would not match.
            if (_peopleCount == "5" || _peopleCount == "6")
            {
                if (e.TabPageIndex == 1 || e.TabPageIndex == 2)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// p1用
        /// </summary>
        private void tabControl2_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // In the same two cases, only tab 1 of this control is blocked.
            if (_peopleCount == "5" || _peopleCount == "6")
            {
                if (e.TabPageIndex == 1)
                {
                    e.Cancel = true;
                }
            }
        }

        #endregion "イベント処理"

        #region "共通処理"

        /// <summary>
        /// Maps a command name to the number passed to Get_Para_Count. The start and end markers
        /// (start, end, m_start, m_end) give -1.
        /// </summary>
        private int Get_ComNo(string ComName)
        {
            if (ComName == "start")
            {
                return -1;
            }
            else if (ComName == "end")
            {
                return -1;
            }
            else if (ComName == "client")
            {
                return 72;
            }
            else if (ComName == "standby")
            {
                return 73;
            }
            else if (ComName == "alarm")
            {
                return 75;
            }
            else if (ComName == "client_g")
            {
                return 76;
            }
            else if (ComName == "client_ip")
            {
                return 77;
            }
            else if (ComName == "m_start")
            {
                return -1;
            }
            else if (ComName == "m_end")
            {
                return -1;
            }
            else if (ComName == "m_message")
            {
                return 52;
            }
            else if (ComName == "m_pass")
            {
                return 53;
            }
            else if (ComName == "m_if")
            {
                return 54;
            }
            else
            {
                // Any name not listed, including an empty one, falls through to 74.
                return 74;
            }
        }

        /// <summary>
        /// コマンド配置場所+1
        /// </summary>
        /// <returns></returns>
        private int Get_Image_No()
        {
            // Returns the first slot without a command name, searching from slot 1. Slot 0 is
            // never returned. For example, if slots 1 and 2 are used and 3 is free, the result is
            // 3.
            int No = 0;

            for (int i = 1; i < Max_Command_No; i++)
            {
                if (String.IsNullOrEmpty(Com_Info[Access_Routine, i].Command_Name))
                {
                    No = i;
                    return (No);
                }
            }
            // -1 means every slot from 1 to Max_Command_No - 1 is taken.
            return (-1);
        }

        /// <summary>
        /// UndoListの調節
        /// </summary>
        private void UndoList_Adjust()
        {
            // Only one entry is dropped per call, so the list stays at 10 entries only if this
            // runs after every single Add.
            if (Undo_List.Count > 10)
            {
                Undo_List.RemoveAt(0);
            }
            // A new edit clears the redo list, so an undone change cannot be replayed on top of
            // the new state.
            Repair_List.Clear();
        }

        /// <summary>
        /// 前フロー確認
        /// </summary>
        private bool Check_Before_No(string Before_St, string Add_No)
        {
            // Matches whole comma-separated items only. For example, "3,7,12" contains "7" but not
            // "1". An empty Before_St splits into one empty item.
            string[] Before_Ary = Before_St.Split(',');
            foreach (string nhandle in Before_Ary)
            {
                if (nhandle == Add_No)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// コネクト実行
        /// </summary>
        private string Connect_Routine()
        {
            //フロー毎にリスト化
            string ReString = Command_Connect(0);

            //永遠ループ防止
            if (ReString == "-1" || ReString == "-2" || ReString == "-3" || ReString == "-4" || ReString == "-5" || ReString == "-6")
            {
                // The codes "-1" to "-6" from Command_Connect are passed through unchanged, so
                // callers can tell an error from a flow string.
                return (ReString);
            }

            //サブフロー取得削除
            string NewSt = "";

            // The flow is a "-"-separated list of segments, each "name,…", and this loop removes
            // every segment whose first field is exactly routine. For example,
            // "start,0,0-routine,1,2-client,0,3" becomes "start,0,0-client,0,3".
            while (true)
            {
                if (ReString == "")
                {
                    break;
                }
                // An empty result from Command_Connect leaves NewSt empty and ends the loop on its
                // first check.
                string[] Str_Split = ReString.Split('-');

                foreach (string nelement in Str_Split)
                {
                    //スプリット
                    string[] strSplit = nelement.Split(',');

                    // 区切りは残す区間の前にだけ入れる（除いた区間の分の空の区間を作らない）
                    if (NewSt != "" && strSplit[0] != "routine")
                    {
                        NewSt += "-";
                    }
                    if (strSplit[0] != "routine")
                    {
                        NewSt += nelement;
                    }
                }

                // The loop runs again only if a kept segment still contains "routine" somewhere in
                // its text. Otherwise ReString becomes empty and the while ends.
                String[] Flow_Split = NewSt.Split('-');

                foreach (string nelement in Flow_Split)
                {
                    if (nelement.IndexOf("routine") != -1)
                    {
                        ReString = NewSt;
                        break;
                    }
                    ReString = "";
                }
            }

            // The returned string keeps the order of the segments that were not removed.
            return (NewSt);
        }

        /// <summary>
        ///  1会話リストの作成
        /// </summary>
        private List<string> Create_Share_List()
        {
            // The text box is emptied first, so on an error code the caller gets an empty list and
            // the box is left blank.
            textBox1.Clear();

            List<string> Work_List = new List<string>();
            Work_List.Clear();

            string Work_Join = this.Connect_Routine();

            // An empty list, without START or END, is how an error from Connect_Routine reaches
            // callers.
            if (Work_Join == "-1" || Work_Join == "-2" || Work_Join == "-3" || Work_Join == "-4" || Work_Join == "-5" || Work_Join == "-6")
            {
                return (Work_List);
            }

            // START and END wrap the command lines. The flow's own start and end markers are
            // skipped below, so they are not written twice.
            Work_List.Add("START");

            string[] Str_Split = Work_Join.Split('-');

            foreach (string nelement in Str_Split)
            {
                //スプリット
                string[] strSplit = nelement.Split(',');

                //スタート・エンド行スキップ
                if (strSplit[0] != "start" && strSplit[0] != "end" && strSplit[0] != "m_start" && strSplit[0] != "m_end")
                {
                    // Fields 1 and 2 of each segment are the routine index and the slot index into
                    // Com_Info, so a segment can point into a routine other than Access_Routine.
                    string Ano_No = this.Get_AiconNo(strSplit[0]);

                    // Numbers 78 and 79 carry no Para and get six zero fields instead.
                    if (Ano_No == "78" || Ano_No == "79")
                    {
                        Ano_No += ",0,0,0,0,0,0";
                    }
                    else
                    {
                        // Every other line is the number followed by the shape's stored Para. For
                        // example, a segment "client,0,3" whose number is "72" and whose Para is
                        // "0,a.sf16,0,0,0,0" becomes "72,0,a.sf16,0,0,0,0".
                        Ano_No = Ano_No + "," + Com_Info[(int.Parse(strSplit[1])), (int.Parse(strSplit[2]))].Para;
                    }
                    Work_List.Add(Ano_No);
                }
            }

            Work_List.Add("END");


            textBox1.Text = "";
            // The finished list, including START and END, is shown one entry per line in textBox1.
            foreach (string nelement in Work_List)
            {
                textBox1.AppendText(nelement + Environment.NewLine);
            }

            return (Work_List);
        }

        #endregion
    }
}
