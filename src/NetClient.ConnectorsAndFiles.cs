/*
 * Draws the connector routes between program blocks, runs rubber-band selection on the two drop
 * panels, turns message text into bytes, and clears, saves and loads the block program. Com_Info
 * holds blocks by routine and slot, and Access_Routine selects routine 0 or 1 together with the
 * matching surface, grfx or grfx_Recieve. Each routing method builds its route as "x,y" strings
 * and hands each pair of neighbouring points to DrawLine on the shared blackPen. Selection flows
 * from mouse down through mouse move to mouse up, which fills Click_No with slot indices as
 * strings. Saving writes the text built by Create_Save_List and adds "20=0" to Undo_List, and
 * loading checks that entry before it replaces the program.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using File_Read_Write;


namespace MILANOR
{
    public partial class NetClient : Form
    {
        /// <summary>
        /// Routes a connector from (x1, y1) to (x2, y2) as up to six points. i is used only to read
        /// the stored x of the source block in routine Access_Routine.
        /// </summary>
        void Coordinates_Paint(int i, int next, int x1, int y1, int x2, int y2)
        {

            // Each slot holds one point as "x,y", and the first empty slot after the start ends
            // the route, so a route can have two, four or six points.
            string[] Start_End = new string[6];

            // A target less than 40 pixels below the source gets a detoured route, and
            // a target further down gets a short elbow or a straight line.
            if (y2 < y1 + 40)
            {
                // The target is below the source but by less than 40 px.
                if (y2 > y1)
                {
                    // When the target is more than 50 px to the left or right, the route drops
                    // 20 px below the source, runs 60 px sideways, climbs to 20 px
                    // above the target and comes in from above.
                    if (x2 < x1 - 50)
                    {
                        // Example: x1=200, y1=100, x2=100, y2=120 gives (200,100), (200,120),
                        // (140,120), (140,100), (100,100), (100,120).
                        Start_End[0] = x1.ToString() + "," + y1.ToString();
                        Start_End[1] = x1.ToString() + "," + (y1 + 20).ToString();
                        Start_End[2] = (x1 - 60).ToString() + "," + (y1 + 20).ToString();
                        Start_End[3] = (x1 - 60).ToString() + "," + (y2 - 20).ToString();
                        Start_End[4] = x2.ToString() + "," + (y2 - 20).ToString();
                        Start_End[5] = x2.ToString() + "," + y2.ToString();
                    }
                    else if (x2 > x1 + 50)
                    {
                        Start_End[0] = x1.ToString() + "," + y1.ToString();
                        Start_End[1] = x1.ToString() + "," + (y1 + 20).ToString();
                        Start_End[2] = (x1 + 60).ToString() + "," + (y1 + 20).ToString();
                        Start_End[3] = (x1 + 60).ToString() + "," + (y2 - 20).ToString();
                        Start_End[4] = x2.ToString() + "," + (y2 - 20).ToString();
                        Start_End[5] = x2.ToString() + "," + y2.ToString();
                    }
                    else
                    {
                        // Within 50 px sideways, the two points are joined by one straight
                        // segment, and the empty slots stop the drawing loop after it.
                        Start_End[0] = x1.ToString() + "," + y1.ToString();
                        Start_End[1] = x2.ToString() + "," + y2.ToString();
                        Start_End[2] = "";
                        Start_End[3] = "";
                        Start_End[4] = "";
                        Start_End[5] = "";
                    }
                }
                else
                {
                    // The target is level with or above the source. The sideways distance is
                    // compared with half the shared graphic_width field, which holds whatever the
                    // last Get_graphic_Width call stored.
                    if (Math.Abs(x2 - x1) > (int)Math.Floor(graphic_width / 2 + 0.5))
                    {
                        if (x2 > x1)
                        {
                            // For a far target to the right, a source block whose stored x is
                            // below 65 detours to the right at x1 + 60, and any other source
                            // detours to the left at x1 - 60.
                            if (Com_Info[Access_Routine, i].x < 65)
                            {
                                // Example: x1=40, y1=200, x2=300, y2=100 gives (40,200), (40,220),
                                // (100,220), (100,80), (300,80), (300,100).
                                Start_End[0] = x1.ToString() + "," + y1.ToString();
                                Start_End[1] = x1.ToString() + "," + (y1 + 20).ToString();
                                Start_End[2] = (x1 + 60).ToString() + "," + (y1 + 20).ToString();
                                Start_End[3] = (x1 + 60).ToString() + "," + (y2 - 20).ToString();
                                Start_End[4] = x2.ToString() + "," + (y2 - 20).ToString();
                                Start_End[5] = x2.ToString() + "," + y2.ToString();
                            }
                            else
                            {
                                Start_End[0] = x1.ToString() + "," + y1.ToString();
                                Start_End[1] = x1.ToString() + "," + (y1 + 20).ToString();
                                Start_End[2] = (x1 - 60).ToString() + "," + (y1 + 20).ToString();
                                Start_End[3] = (x1 - 60).ToString() + "," + (y2 - 20).ToString();
                                Start_End[4] = x2.ToString() + "," + (y2 - 20).ToString();
                                Start_End[5] = x2.ToString() + "," + y2.ToString();
                            }
                        }
                        else
                        {
                            // A far target to the left always detours to the right of the source.
                            Start_End[0] = x1.ToString() + "," + y1.ToString();
                            Start_End[1] = x1.ToString() + "," + (y1 + 20).ToString();
                            Start_End[2] = (x1 + 60).ToString() + "," + (y1 + 20).ToString();
                            Start_End[3] = (x1 + 60).ToString() + "," + (y2 - 20).ToString();
                            Start_End[4] = x2.ToString() + "," + (y2 - 20).ToString();
                            Start_End[5] = x2.ToString() + "," + y2.ToString();
                        }
                    }
                    else
                    {
                        // For a near target, the detour column goes to the side away from the
                        // target: left when the target is to the right, right otherwise.
                        if (x2 > x1)
                        {
                            Start_End[0] = x1.ToString() + "," + y1.ToString();
                            Start_End[1] = x1.ToString() + "," + (y1 + 20).ToString();
                            Start_End[2] = (x1 - 60).ToString() + "," + (y1 + 20).ToString();
                            Start_End[3] = (x1 - 60).ToString() + "," + (y2 - 20).ToString();
                            Start_End[4] = x2.ToString() + "," + (y2 - 20).ToString();
                            Start_End[5] = x2.ToString() + "," + y2.ToString();
                        }
                        else
                        {
                            Start_End[0] = x1.ToString() + "," + y1.ToString();
                            Start_End[1] = x1.ToString() + "," + (y1 + 20).ToString();
                            Start_End[2] = (x1 + 60).ToString() + "," + (y1 + 20).ToString();
                            Start_End[3] = (x1 + 60).ToString() + "," + (y2 - 20).ToString();
                            Start_End[4] = x2.ToString() + "," + (y2 - 20).ToString();
                            Start_End[5] = x2.ToString() + "," + y2.ToString();
                        }
                    }
                }
            }
            else
            {
                // The target is at least 40 px below the source. Here the test is whether the
                // target is more than 25 px off to either side.
                if (x1 + 25 < x2 || x1 - 25 > x2)
                {
                    // The elbow drops to 20 px above the target, runs across and enters from
                    // above. Example: (100,100) to (180,200) gives (100,100), (100,180),
                    // (180,180), (180,200).
                    Start_End[0] = x1.ToString() + "," + y1.ToString();
                    Start_End[1] = x1.ToString() + "," + (y2 - 20).ToString();
                    Start_End[2] = x2.ToString() + "," + (y2 - 20).ToString();
                    Start_End[3] = x2.ToString() + "," + y2.ToString();
                    Start_End[4] = "";
                    Start_End[5] = "";

                }
                else
                {
                    // Within 25 px sideways, the route is one straight segment.
                    Start_End[0] = x1.ToString() + "," + y1.ToString();
                    Start_End[1] = x2.ToString() + "," + y2.ToString();
                    Start_End[2] = "";
                    Start_End[3] = "";
                    Start_End[4] = "";
                    Start_End[5] = "";
                }
            }
            // Draws segment i1 to i1+1 for each pair and stops at the first empty slot. The bound
            // Length - 1 keeps the index i1 + 1 inside the array.
            for (int i1 = 0; i1 < Start_End.Length - 1; i1 = i1 + 1)
            {
                if (Start_End[i1 + 1] == "")
                {
                    return;
                }
                else
                {
                    // The points are parsed back from their "x,y" strings.
                    string[] xy1 = Start_End[i1].Split(',');
                    string[] xy2 = Start_End[i1 + 1].Split(',');

                    // The arrow cap goes on the last segment, which is either the final pair of
                    // the array or the segment followed by an empty slot. The cap is set on the
                    // shared blackPen and stays set after this method returns.
                    if (i1 == Start_End.Length - 2)
                    {
                        blackPen.CustomEndCap = new AdjustableArrowCap(5, 5);
                    }
                    else
                    {
                        if (Start_End[i1 + 2] == "")
                        {
                            blackPen.CustomEndCap = new AdjustableArrowCap(5, 5);
                        }
                    }

                    // Routine 0 draws on grfx and any other routine draws on grfx_Recieve.
                    if (Access_Routine == 0)
                    {
                        grfx.DrawLine(blackPen, int.Parse(xy1[0]), int.Parse(xy1[1]), int.Parse(xy2[0]), int.Parse(xy2[1]));
                    }
                    else
                    {
                        grfx_Recieve.DrawLine(blackPen, int.Parse(xy1[0]), int.Parse(xy1[1]), int.Parse(xy2[0]), int.Parse(xy2[1]));
                    }
                }

            }

        }
        /// <summary>
        /// Routes from (x1, y1) to (x2, y2) as up to seven points. The route always starts by
        /// running sideways from the source, usually 20 px to the right, and enters the target from
        /// 20 px above it. i and next are not read.
        /// </summary>
        void Coordinates_Paint1(int i, int next, int x1, int y1, int x2, int y2)
        {

            string[] Start_End = new string[7];

            // Targets less than 25 px below the source, or above it, need a route that climbs to
            // the target.
            if (y2 < y1 + 25)
            {
                if (x2 < x1 - 30)
                {
                    // A target more than 30 px to the left: out 20 px right, up or down to 20 px
                    // above the target, across, then down into it.
                    Start_End[0] = x1.ToString() + "," + y1.ToString();
                    Start_End[1] = (x1 + 20).ToString() + "," + y1.ToString();
                    Start_End[2] = (x1 + 20).ToString() + "," + (y2 - 20).ToString();
                    Start_End[3] = x2.ToString() + "," + (y2 - 20).ToString();
                    Start_End[4] = x2.ToString() + "," + y2.ToString();
                    Start_End[5] = "";
                    Start_End[6] = "";
                }
                else if (x2 > x1 + 55)
                {
                    // Example: x1=100, x2=300 gives (300 - 50 - 100) / 2 = 75 with integer
                    // division, so midx is 175 and the vertical leg runs there.
                    int midx = x1 + (int)Math.Floor((x2 - 50 - x1) / 2 + 0.5);
                    Start_End[0] = x1.ToString() + "," + y1.ToString();
                    Start_End[1] = midx.ToString() + "," + y1.ToString();
                    Start_End[2] = midx.ToString() + "," + (y2 - 20).ToString();
                    Start_End[3] = x2.ToString() + "," + (y2 - 20).ToString();
                    Start_End[4] = x2.ToString() + "," + y2.ToString();
                    Start_End[5] = "";
                    Start_End[6] = "";
                }
                else
                {
                    // For a target near the source horizontally, the route runs out right, along
                    // midy, back to 60 px left of the target, then in from above. Example: y1=200,
                    // y2=185 and a graphic_height of 40 give (200 - 25 - 235) / 2 = -30, so midy =
                    // 185 + 40 - 30 = 195.
                    int midy = y2 + graphic_height + (int)Math.Floor((y1 - 25 - (y2 + 50)) / 2 + 0.5);
                    Start_End[0] = x1.ToString() + "," + y1.ToString();
                    Start_End[1] = (x1 + 20).ToString() + "," + y1.ToString();
                    Start_End[2] = (x1 + 20).ToString() + "," + midy.ToString();
                    Start_End[3] = (x2 - 60).ToString() + "," + midy.ToString();
                    Start_End[4] = (x2 - 60).ToString() + "," + (y2 - 20).ToString();
                    Start_End[5] = x2.ToString() + "," + (y2 - 20).ToString();
                    Start_End[6] = x2.ToString() + "," + y2.ToString();
                }
            }
            else
            {
                // For a target well below the source and no more than 20 px to its right, the
                // route uses the same out-right, drop and across path as the far-left case.
                if (x2 <= x1 + 20)
                {
                    Start_End[0] = x1.ToString() + "," + y1.ToString();
                    Start_End[1] = (x1 + 20).ToString() + "," + y1.ToString();
                    Start_End[2] = (x1 + 20).ToString() + "," + (y2 - 20).ToString();
                    Start_End[3] = x2.ToString() + "," + (y2 - 20).ToString();
                    Start_End[4] = x2.ToString() + "," + y2.ToString();
                    Start_End[5] = "";
                    Start_End[6] = "";
                }
                else
                {
                    // Otherwise the route is a three-point L: across at the source height to x2,
                    // then straight down into the target.
                    Start_End[0] = x1.ToString() + "," + y1.ToString();
                    Start_End[1] = x2.ToString() + "," + y1.ToString();
                    Start_End[2] = x2.ToString() + "," + y2.ToString();
                    Start_End[3] = "";
                    Start_End[4] = "";
                    Start_End[5] = "";
                    Start_End[6] = "";
                }
            }
            // Same drawing loop as in Coordinates_Paint: pairs are drawn until an empty slot, and
            // the arrow cap goes on the last segment.
            for (int i1 = 0; i1 < Start_End.Length - 1; i1 = i1 + 1)
            {
                if (Start_End[i1 + 1] == "")
                {
                    return;
                }
                else
                {
                    string[] xy1 = Start_End[i1].Split(',');
                    string[] xy2 = Start_End[i1 + 1].Split(',');

                    if (i1 == Start_End.Length - 2)
                    {
                        blackPen.CustomEndCap = new AdjustableArrowCap(5, 5);
                    }
                    else
                    {
                        if (Start_End[i1 + 2] == "")
                        {
                            blackPen.CustomEndCap = new AdjustableArrowCap(5, 5);
                        }
                    }

                    if (Access_Routine == 0)
                    {
                        grfx.DrawLine(blackPen, int.Parse(xy1[0]), int.Parse(xy1[1]), int.Parse(xy2[0]), int.Parse(xy2[1]));
                    }
                    else
                    {
                        grfx_Recieve.DrawLine(blackPen, int.Parse(xy1[0]), int.Parse(xy1[1]), int.Parse(xy2[0]), int.Parse(xy2[1]));
                    }
                }

            }
        }
        /// <summary>
        /// This always draws four points. It goes out 20 px past the right-most of the two
        /// x values, so the vertical leg never crosses either block.
        /// </summary>
        void Coordinates_Paint2(int x1, int y1, int x2, int y2)
        {
            string[] Start_End = new string[4];

            // When the target is left of the source the vertical leg runs at x1 + 20, otherwise at
            // x2 + 20. Example: (50,10) to (120,90) gives (50,10), (140,10), (140,90), (120,90).
            if (x2 < x1)
            {
                Start_End[0] = x1.ToString() + "," + y1.ToString();
                Start_End[1] = (x1 + 20).ToString() + "," + y1.ToString();
                Start_End[2] = (x1 + 20).ToString() + "," + y2.ToString();
                Start_End[3] = x2.ToString() + "," + y2.ToString();
            }
            else
            {
                Start_End[0] = x1.ToString() + "," + y1.ToString();
                Start_End[1] = (x2 + 20).ToString() + "," + y1.ToString();
                Start_End[2] = (x2 + 20).ToString() + "," + y2.ToString();
                Start_End[3] = x2.ToString() + "," + y2.ToString();
            }
            // All four slots are always filled, so this loop draws three segments, with the arrow
            // cap on the third.
            for (int i1 = 0; i1 < Start_End.Length - 1; i1 = i1 + 1)
            {
                if (Start_End[i1 + 1] == "")
                {
                    return;
                }
                else
                {


                    string[] xy1 = Start_End[i1].Split(',');
                    string[] xy2 = Start_End[i1 + 1].Split(',');

                    if (i1 == Start_End.Length - 2)
                    {
                        blackPen.CustomEndCap = new AdjustableArrowCap(5, 5);
                    }
                    else
                    {
                        if (Start_End[i1 + 2] == "")
                        {
                            blackPen.CustomEndCap = new AdjustableArrowCap(5, 5);
                        }
                    }

                    if (Access_Routine == 0)
                    {
                        grfx.DrawLine(blackPen, int.Parse(xy1[0]), int.Parse(xy1[1]), int.Parse(xy2[0]), int.Parse(xy2[1]));
                    }
                    else
                    {
                        grfx_Recieve.DrawLine(blackPen, int.Parse(xy1[0]), int.Parse(xy1[1]), int.Parse(xy2[0]), int.Parse(xy2[1]));
                    }
                }

            }
        }
        /// <summary>
        /// Draws a 3 px aqua frame, 2 px outside each block listed in Click_No, on the surface of
        /// the current routine.
        /// </summary>
        void Draw_Com_Line()
        {
            Pen pen = new Pen(Color.Aqua, 3);

            // A List count is never negative, so the loop runs for every entry, and an empty list
            // draws nothing.
            if (Click_No.Count != -1) // 選択した部品がある場合
            {
                foreach (string no in Click_No)
                {
                    // These calls overwrite the shared graphic_width and graphic_height fields,
                    // which the routing methods read later.
                    graphic_width = Get_graphic_Width(Com_Info[Access_Routine, int.Parse(no)].Command_Name, Com_Info[Access_Routine, int.Parse(no)].Para);
                    graphic_height = Get_graphic_Height(Com_Info[Access_Routine, int.Parse(no)].Command_Name, Com_Info[Access_Routine, int.Parse(no)].Para);
                    if (Access_Routine == 0)
                    {
                        grfx.DrawRectangle(pen, Com_Info[Access_Routine, int.Parse(no)].x - 2, Com_Info[Access_Routine, int.Parse(no)].y - 2, graphic_width + 3, graphic_height + 3);
                    }
                    else
                    {
                        grfx_Recieve.DrawRectangle(pen, Com_Info[Access_Routine, int.Parse(no)].x - 2, Com_Info[Access_Routine, int.Parse(no)].y - 2, graphic_width + 3, graphic_height + 3);
                    }
                }
            }
            // The pen is created for each call and disposed here.
            pen.Dispose();
        }

        /// <summary>
        /// Paints the rubber-band rectangle or the line being dragged on top of the panel, and does
        /// nothing when neither is in progress.
        /// </summary>
        void DropPanel_Paint(object sender, PaintEventArgs e)
        {
            if (isLineEnd == false && tankei_isLineEnd == false)
            {
                return;
            }
            else
            {
                // During a selection drag, sX..eX and sY..eY have been ordered by
                // DropPanel_MouseMove, so the width and height are not negative.
                if (tankei_isLineStart == true)
                {
                    Pen pen = new Pen(Color.Gray, 1);
                    pen.DashStyle = DashStyle.DashDot;

                    e.Graphics.DrawRectangle(pen, sX, sY, eX - sX, eY - sY);
                    pen.Dispose();
                }
                else
                {
                    // Outside a selection drag, the line from (startX, startY) to (endX, endY) is
                    // drawn with the shared blackPen, on the panel's own Graphics.
                    if (Access_Routine == 0)
                    {
                        e.Graphics.DrawLine(blackPen, startX, startY, endX, endY);
                    }
                    else
                    {
                        e.Graphics.DrawLine(blackPen, startX, startY, endX, endY);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a rubber-band selection on a left click. All buttons first set the rectangle
        /// corners to the click point, so it has zero size until the mouse moves.
        /// </summary>
        void DropPanel_MouseDown(object sender, MouseEventArgs e)
        {

            sX = e.X;
            eX = e.X;
            sY = e.Y;
            eY = e.Y;

            if (e.Button == MouseButtons.Left)//左クリック
            {
                // An open parameter editor is closed first, and -1 in Delete_Compornent_No marks
                // that none is open.
                if (Delete_Compornent_No != -1) // パラメータ設定画面が開かれている場合
                {
                    Dispose_Parameter();
                    Dispose_Combo();
                    Delete_Compornent_No = -1;
                }

                tankei_startX = e.X;
                tankei_startY = e.Y;
                tankei_isLineStart = true;
                // The old selection is cleared before the new drag, so the refresh below drops its
                // frames.
                Click_No.Clear();

                // Tab 0 uses DropPanel and any other tab uses DropPanel_Recieve. Focus moves to
                // the panel in use.
                if (this.Program_tab.SelectedIndex == 0)
                {
                    DropPanel.Refresh();
                    DropPanel.Focus();
                }
                else
                {
                    DropPanel_Recieve.Refresh();
                    DropPanel_Recieve.Focus();
                }
            }
        }

        /// <summary>
        /// While a selection drag is active, updates its far corner and stores the rectangle with
        /// sX &lt;= eX and sY &lt;= eY, whichever way the mouse moves. Both DropPanel_Paint and the
        /// hit test in DropPanel_MouseUp depend on this order.
        /// </summary>
        void DropPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (tankei_isLineStart == true)
            {
                tankei_endX = e.X;
                tankei_endY = e.Y;
                tankei_isLineEnd = true;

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
            // The panel is repainted on every move, even when no drag is active.
            if (this.Program_tab.SelectedIndex == 0)
            {
                DropPanel.Refresh();
            }
            else
            {
                DropPanel_Recieve.Refresh();
            }
        }

        /// <summary>
        /// Ends the selection drag and selects every block whose rectangle overlaps the dragged
        /// rectangle.
        /// </summary>
        void DropPanel_MouseUp(object sender, MouseEventArgs e)
        {
            if (tankei_isLineStart == true)
            {
                Click_No.Clear(); // 一度全部を選択解除
                tankei_isLineStart = false;
                tankei_isLineEnd = false;

                // Slots with a negative x or no command name are skipped.
                for (int i = 0; i < Max_Command_No; i = i + 1)
                {
                    if (Com_Info[Access_Routine, i].x >= 0 && !String.IsNullOrEmpty(Com_Info[Access_Routine, i].Command_Name))
                    {
                        graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                        graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);

                        // The overlap test is strict on both axes, so touching an edge is not
                        // enough. Example: a block at x=100 with width 80 spans 100..180, and a
                        // drag from sX=150 to eX=300 overlaps it because 180 > 150 and 100 < 300.
                        if (Com_Info[Access_Routine, i].x + graphic_width > sX && Com_Info[Access_Routine, i].x < eX)
                        {
                            if (Com_Info[Access_Routine, i].y + graphic_height > sY && Com_Info[Access_Routine, i].y < eY)
                            {
                                Click_No.Add(i.ToString());
                            }
                        }
                    }
                }

                // The repaint shows the frames of the new selection.
                Re_Paint();
            }
        }

        /// <summary>
        /// Turns "/"-separated numbers into a byte array, one byte per field, and returns null if
        /// anything fails.
        /// </summary>
        byte[] parseText(String RecieveSt)
        {
            byte[] Buf;

            try
            {
                // メッセージの文字列を "/" で分解
                String[] RecieveDataArray = RecieveSt.Split('/');

                // Text that starts with "251" is kept as it is. Any other text is wrapped with 248
                // at the front and 250 at the end, so "1/0x1F" becomes "248/1/0x1F/250", which
                // gives {248, 1, 31, 250}.
                if (RecieveDataArray[0] == "251")  // データ送信の場合
                {
                    // そのまま送信  
                }
                else // データ送信でない場合
                {
                    // 前後に送信通知を追加
                    RecieveSt = "248/" + RecieveSt + "/250";
                }

                // 確保する領域を求めます。
                String[] tmpStrings = RecieveSt.Split('/');
                // Empty fields still take a slot and stay 0. For example, "5//6" becomes
                // "248/5//6/250", which gives {248, 5, 0, 6, 250}.
                Buf = new byte[tmpStrings.Length];

                for (int i = 0; i < tmpStrings.Length; i++)
                {
                    if (tmpStrings[i] != "")
                    {
                        int startPos;
                        // Convert.ToInt32 with base 16 accepts the "0x" prefix, and every other
                        // field is read as decimal.
                        if (tmpStrings[i].StartsWith("0x")) // 0x 付きの16進数
                            startPos = Convert.ToInt32(tmpStrings[i], 16);
                        else                          // 10進数
                            startPos = Convert.ToInt32(tmpStrings[i], 10);

                        // A value outside 0..255 makes Convert.ToByte throw, as does a non-numeric
                        // field in the parse above, and the catch then returns null.
                        Buf[i] = Convert.ToByte(startPos);
                    }
                }

            }
            catch
            {
                return null;
            }
            return Buf;

        }

        /// <summary>
        /// Clears the whole program after a Yes/No confirmation, and does nothing when the program
        /// has no blocks.
        /// </summary>
        private void プログラム全削除ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Get_Com_Count() == 0)
            {
                return;
            }

            DialogResult dr = MessageBox.Show("プログラムを全て消去します。よろしいですか？", "情報", MessageBoxButtons.YesNo);
            if (dr == DialogResult.Yes)
            {
                Delete_Program();
            }
            else
            {
                return;
            }

        }
        /// <summary>
        /// Resets every slot of every routine, the editor state and the copy, undo and Repair_List
        /// lists.
        /// </summary>
        void Delete_Program()
        {
            for (int i = 0; i < Max_Routine; i = i + 1)
            {
                for (int j = 0; j < Max_Command_No; j = j + 1)
                {
                    Com_Info[i, j].Command_Name = null;
                    Com_Info[i, j].No = 0;
                    Com_Info[i, j].x = 0;
                    Com_Info[i, j].y = 0;
                    Com_Info[i, j].Next_No = null;
                    Com_Info[i, j].Next_No2 = null;
                    Com_Info[i, j].Before_No = null;
                    Com_Info[i, j].Para = null;
                }
            }
            // Drop_Image_Dispose runs after the slots have been emptied.
            Drop_Image_Dispose();

            // The parameter editor is closed only when one is open, and Delete_Compornent_No is
            // reset to -1 below in either case.
            if (Delete_Compornent_No != -1) // パラメータ設定画面が開かれている場合
            {
                Dispose_Parameter();
                Dispose_Combo();
            }
            Copy_List.Clear();
            Undo_List.Clear();
            Repair_List.Clear();
            Delete_Compornent_No = -1;
            Click_No.Clear();
            Re_Paint();

            // Access_Routine is set again to match the selected tab, 0 for tab 0 and 1 for any
            // other.
            if (this.Program_tab.SelectedIndex == 0) // プログラム通信ならば
            {
                Access_Routine = 0;
            }
            else
            {
                Access_Routine = 1;
            }

            // No image is selected afterwards, and the title loses any file name.
            Access_Image_No = -1;
            this.Text = Form_Title;
        }

        /// <summary>
        /// Saves to the current file when there is one, and otherwise runs the save-as handler
        /// through PerformClick, which asks for a name.
        /// </summary>
        private void 上書き保存ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Total_FileName != "")
            {
                try
                {
                    Create_Save_List(); // 保存する情報をリストへ転送
                    Save_File_update(Save_List);
                }
                catch (Exception)
                {
                    MessageBox.Show("ファイルの保存に失敗しました。", "エラー", MessageBoxButtons.OK);
                }
            }
            else
            {
                // The save-as menu item's Click handler runs as if the user had clicked it.
                名前を付けて保存ToolStripMenuItem.PerformClick(); // 名前を付けて保存のクリックイベントを実行
            }
        }

        /// <summary>
        /// Save-as: builds the save lines and always asks for a file name.
        /// </summary>
        private void ファイルへ保存toolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Create_Save_List(); // 保存する情報をリストへ転送
                Save_File(Save_List);
            }
            catch (Exception)
            {
                MessageBox.Show("ファイルの保存に失敗しました。", "エラー", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Rebuilds Save_List with every line of the save format, in the order Read_File expects.
        /// </summary>
        void Create_Save_List()
        {
            List<string> ShareList = new List<string>();

            Save_List.Clear();

            // The first line is "OK" followed by the shared lines when Create_Share_List returns
            // any, or "NG" when it returns none.
            ShareList = Create_Share_List();
            if (ShareList.Count == 0)
            {
                Save_List.Add("NG");
            }
            else
            {
                Save_List.Add("OK");
                foreach (string Text in ShareList)
                {
                    Save_List.Add(Text);
                }
            }

            // The CLIENT line carries _peopleCount, and Read_File rejects a file whose count
            // differs from the running client's.
            Save_List.Add("CLIENT" + _peopleCount);
            Save_List.Add("NAME");
            Save_List.Add(NameTextBox.Text);
            Save_List.Add("IP");
            // The address is saved as one dotted line from the four text boxes.
            Save_List.Add(IPAddTextbox1.Text + "." + IPAddTextbox2.Text + "." + IPAddTextbox3.Text + "." + IPAddTextbox4.Text);
            Save_List.Add("COMMAND");
            // One line per slot follows COMMAND, all slots of routine 0 first, so the count is
            // always Max_Routine * Max_Command_No.
            for (int j = 0; j < Max_Routine; j = j + 1)
            {
                for (int i = 0; i < Max_Command_No; i = i + 1)
                {
                    // An empty slot is written as "0--0-0----", which splits on '-' into eight
                    // fields: No 0, an empty name, x 0, y 0 and four empty strings.
                    if (string.IsNullOrEmpty(Com_Info[j, i].Command_Name))
                    {
                        Save_List.Add("0--0-0----");
                    }
                    else
                    {
                        // Fields are joined with '-' in the order No, name, x, y, Before_No,
                        // Next_No, Next_No2, Para, and Read_File takes them by that position.
                        string text = Com_Info[j, i].No.ToString() + "-" + Com_Info[j, i].Command_Name + "-" + Com_Info[j, i].x.ToString() + "-" + Com_Info[j, i].y.ToString() + "-" + Com_Info[j, i].Before_No + "-" + Com_Info[j, i].Next_No + "-" + Com_Info[j, i].Next_No2 + "-" + Com_Info[j, i].Para;
                        Save_List.Add(text);
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a file name, writes the lines there and to savefile.sfnet in the base folder,
        /// and records the saved state.
        /// </summary>
        void Save_File(List<string> DataList)
        {
            try
            {
                saveFileDialog1.Filter = "SF-18ネットワークファイル(*.sfnet)|*.sfnet";
                saveFileDialog1.FileName = "";
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {

                    // A name without "(ネット).sfnet" gets it inserted before the extension, so
                    // "prog.sfnet" becomes "prog(ネット).sfnet".
                    if (saveFileDialog1.FileName.IndexOf("(ネット).sfnet") == -1)
                    {
                        saveFileDialog1.FileName = saveFileDialog1.FileName.Replace(".sfnet", "(ネット).sfnet");
                    }


                    string[] Arr = DataList.ToArray();
                    File file = new File();
                    file.File_Save(Arr, saveFileDialog1.FileName);
                    // A second copy always goes to savefile.sfnet in the base folder.
                    // Check_SaveFile compares against this copy.
                    file.File_Save(Arr, MyFunction.Base_Folder_Name() + "savefile.sfnet");
                    this.Text = Form_Title + saveFileDialog1.FileName;
                    // "20=0" as the last undo entry marks the program as saved, and the load
                    // handler checks for it before replacing the program.
                    Undo_List.Add("20=0");
                    UndoList_Adjust();
                    // The chosen name is remembered, so later saves overwrite it without a dialog.
                    Total_FileName = saveFileDialog1.FileName;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("ファイルの書き込みに失敗しました。", "エラー");

            }
        }
        /// <summary>
        /// Writes the lines to Total_FileName and to the base-folder copy, then records the saved
        /// state as Save_File does.
        /// </summary>
        void Save_File_update(List<string> DataList)
        {
            try
            {
                string[] Arr = DataList.ToArray();
                File file = new File();
                file.File_Save(Arr, Total_FileName);
                file.File_Save(Arr, MyFunction.Base_Folder_Name() + "savefile.sfnet");
                this.Text = Form_Title + Total_FileName;
                Undo_List.Add("20=0");
                UndoList_Adjust();
            }
            catch (Exception)
            {
                MessageBox.Show("ファイルの書き込みに失敗しました。", "エラー");
            }
        }
        /// <summary>
        /// Returns true only when savefile.sfnet exists in the base folder and matches savelist
        /// line for line and in length.
        /// </summary>
        bool Check_SaveFile(List<string> savelist)
        {
            // A missing copy counts as a difference.
            if (System.IO.File.Exists(MyFunction.Base_Folder_Name() + "savefile.sfnet") == false)
            {
                return false;
            }
            else
            {
                string filename = MyFunction.Base_Folder_Name() + "savefile.sfnet";
                string[] strArr = System.IO.File.ReadAllLines(filename, Encoding.Default);

                // A length mismatch returns false before any lines are compared.
                if (strArr.Length != savelist.Count)
                {
                    return false;
                }
                else
                {
                    for (int i = 0; i < strArr.Length; i++)
                    {
                        if (strArr[i] != savelist[i])
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }


        }

        /// <summary>
        /// Loads a program from a .sfnet file chosen by the user, and asks first when the current
        /// program may hold unsaved work.
        /// </summary>
        private void 保存ファイルの読み込みToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The prompt appears only when the program has blocks and the last undo entry is
                // not the "20=0" saved marker. An empty Undo_List does not prompt.
                if (Get_Com_Count() > 0)
                {
                    if (Undo_List.Count > 0)
                    {
                        if (Undo_List[Undo_List.Count - 1] != "20=0")
                        {
                            DialogResult result = MessageBox.Show("プログラムが保存されておりません。よろしいですか？", "確認", MessageBoxButtons.YesNo);

                            if (result == DialogResult.No)
                            {
                                return;
                            }
                        }
                    }
                }
                openFileDialog1.FileName = "";
                openFileDialog1.Filter = "SF-18ネットワークファイル(*.sfnet)|*.sfnet";
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // The extension check ignores case.
                    if (System.IO.Path.GetExtension(openFileDialog1.FileName).ToLower() != ".sfnet")
                    {
                        MessageBox.Show("指定したファイルを開くことが出来ません。ファイル名を確認して下さい。", "エラー", MessageBoxButtons.OK);
                    }
                    else
                    {
                        // Read_File shows its own messages, so a false result only stops this
                        // handler.
                        if (!Read_File(openFileDialog1.FileName)) return;
                        this.Text = Form_Title + openFileDialog1.FileName;
                        // The undo and Repair_List histories are cleared, since they refer to the
                        // program that was replaced.
                        Undo_List.Clear(); // 元に戻す情報を削除
                        Repair_List.Clear(); // 元に戻す情報を削除
                        // Later saves then overwrite the loaded file.
                        Total_FileName = openFileDialog1.FileName;
                    }
                }
            }
            catch
            {
                MessageBox.Show("ファイルの読み込みに失敗しました。", "エラー", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Only the first line naming CLIENT2, 3, 5, 6 or 7 is acted on. A file without one shows the
        /// wrong-step message, and a file that cannot be read shows the read error. Returns true
        /// only when the program was loaded.
        /// </summary>
        bool Read_File(string FileName)
        {
            try
            {
                string[] strArr = System.IO.File.ReadAllLines(FileName, Encoding.Default);
                for (int i = 0; i < strArr.Length; i = i + 1)
                {
                    // Only these five counts are recognised. Any other CLIENT line is passed over
                    // like any other line.
                    if (strArr[i] == "CLIENT2" || strArr[i] == "CLIENT3" || strArr[i] == "CLIENT5" || strArr[i] == "CLIENT6" || strArr[i] == "CLIENT7")
                    {
                        //プログラム通信の通信先の数設定
                        string PeopleCount = strArr[i].Remove(0, 6);
                        // Remove(0, 6) strips "CLIENT", leaving the single digit that is compared
                        // with _peopleCount.
                        if (PeopleCount != _peopleCount)
                        {
                            if (strArr[i] == "CLIENT5")
                            {
                                MessageBox.Show("このファイルはプログラム通信２人で保存されたファイルです。", "エラー", MessageBoxButtons.OK);
                            }
                            else if (strArr[i] == "CLIENT6")
                            {
                                MessageBox.Show("このファイルはプログラム通信３人で保存されたファイルです。", "エラー", MessageBoxButtons.OK);
                            }
                            else if (strArr[i] == "CLIENT7")
                            {
                                MessageBox.Show("このファイルはプログラミング・USB機器転送で保存されたファイルです。", "エラー", MessageBoxButtons.OK);
                            }
                            else if (strArr[i] == "CLIENT2")
                            {
                                MessageBox.Show("このファイルはメッセージ通信２人で保存されたファイルです。", "エラー", MessageBoxButtons.OK);
                            }
                            else
                            {
                                MessageBox.Show("このファイルはメッセージ通信３人で保存されたファイルです。", "エラー", MessageBoxButtons.OK);
                            }
                            return false;
                        }
                        // The block lines are read into File_Info first, and the current program
                        // is cleared only after the file's client count is accepted and every block
                        // line has been read, so a rejected, truncated or malformed file leaves the
                        // editor unchanged.
                        Command_Info[,] File_Info = new Command_Info[Max_Routine, Max_Command_No];
                        // COMMAND is looked up by line index, and the block lines start on the
                        // line after it.
                        int Command_No = Get_FileData_No(strArr, "COMMAND");
                        for (int a = 0; a < Max_Routine; a = a + 1)
                        {
                            for (int j = 0; j < Max_Command_No; j = j + 1)
                            {
                                // Block lines follow COMMAND routine by routine. For example, with
                                // Max_Command_No = 40, routine 1 slot 3 is line Command_No + 44.
                                int line = Command_No + ((a * Max_Command_No) + j) + 1;
                                // A missing line or a field that does not parse throws, and the
                                // catch below shows the read error.
                                string[] fields = strArr[line].Split('-');
                                File_Info[a, j].No = int.Parse(fields[0]);
                                File_Info[a, j].Command_Name = fields[1];
                                File_Info[a, j].x = int.Parse(fields[2]);
                                File_Info[a, j].y = int.Parse(fields[3]);
                                File_Info[a, j].Before_No = fields[4];
                                File_Info[a, j].Next_No = fields[5];
                                File_Info[a, j].Next_No2 = fields[6];
                                File_Info[a, j].Para = fields[7];
                            }
                        }
                        // Delete_Program also resets Access_Routine, Click_No and the title, and
                        // the steps below set them again for the loaded file.
                        Delete_Program();

                        int NameNo = Get_FileData_No(strArr, "NAME");
                        if (NameNo != -1)
                        {
                            // The name is the line after NAME, when that line exists.
                            NameTextBox.Text = strArr[NameNo + 1];
                        }
                        int IpNo = Get_FileData_No(strArr, "IP");
                        if (IpNo != -1)
                        {
                            // Only the fourth part of the saved address is written back. The first
                            // three text boxes keep their current values.
                            string[] IPArr = strArr[IpNo + 1].Split('.');
                            IPAddTextbox4.Text = IPArr[3];
                        }
                        // The new array replaces Com_Info after the old one has been cleared.
                        Com_Info = File_Info;
                        // The view scrolls back to the origin and Drop_Image_Create builds the
                        // images for the loaded blocks.
                        panel1.AutoScrollPosition = new Point(0, 0);
                        Drop_Image_Create();

                        if (this.Program_tab.SelectedIndex == 0) // プログラム通信ならば
                        {
                            Access_Routine = 0;
                        }
                        else
                        {
                            Access_Routine = 1;
                        }


                        Re_Paint();
                        Click_No.Clear();

                        return true;
                    }
                }
                // This message is reached only when no recognised CLIENT line was found.
                MessageBox.Show("ファイルを作成したステップで開いて下さい。", "エラー");
            }
            catch
            {
                MessageBox.Show("ファイルの読み込みに失敗しました。", "エラー", MessageBoxButtons.OK);
            }
            return false;
        }


    }
}
