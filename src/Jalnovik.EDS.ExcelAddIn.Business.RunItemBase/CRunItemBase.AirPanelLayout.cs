/*
 * Turns a grid of panel IDs into positioned rectangles and then gives each panel a category code
 * based on which panels touch it. ConvertToRectangles matches each grid cell to its panel row and
 * places rectangles left to right, row by row, below any panels already placed at the same X.
 * FillCategory takes a list of that shape and scans right and lower neighbours. It builds up
 * temporary "LR" and "TB" counters on the shared panel models. It then folds them into a
 * two-letter code under the category key and removes the counters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    public abstract partial class CRunItemBase : SystemFunctionLibrary
    {
        /// <summary>
        /// Runs in two passes: first every panel's right and lower neighbours are marked through
        /// the static overload, then the collected LR/TB counters on every panel are turned into
        /// the final code.
        /// </summary>
        private void FillCategory(List<KeyValuePair<Rectangle, DynamicModel>> rectangles, EpdList list_option, string col_type)
        {
            // Defaults for the target key and the type lists; the options below can replace them.
            string key = "CATEGORY";
            string[] specialType = new string[] { "2", "4", "5" };
            string[] strongType = new string[] { "6" };
            if (list_option != null)
            {
                foreach (DynamicModel item in list_option)
                {
                    // Entries without both Key and Value are skipped, an empty Value keeps the
                    // default, and a later entry with the same Key overrides an earlier one.
                    if (item.ContainsKey("Key") && item.ContainsKey("Value"))
                    {
                        if (item["Key"] + "" == "CATEGORY")
                        {
                            string cate_val = item["Value"] + "";
                            if (!string.IsNullOrEmpty(cate_val))
                            {
                                key = cate_val;
                            }
                        }
                        if (item["Key"] + "" == "SPECIALTYPE")
                        {
                            string cate_val = item["Value"] + "";
                            if (!string.IsNullOrEmpty(cate_val))
                            {
                                // Empty pieces are dropped, so "2,,7" gives {"2","7"}.
                                specialType = cate_val.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            }
                        }
                        if (item["Key"] + "" == "STRONGTYPE")
                        {
                            string cate_val = item["Value"] + "";
                            if (!string.IsNullOrEmpty(cate_val))
                            {
                                strongType = cate_val.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            }
                        }
                    }
                }
            }
            // Min and Max throw on an empty list. Only max_right and max_bottom are read below;
            // they exclude panels on the outer right and bottom edge from neighbour lookup.
            int min_top = rectangles.Min(o => o.Key.Top);
            int min_left = rectangles.Min(o => o.Key.Left);
            int max_right = rectangles.Max(o => o.Key.Right);
            int max_bottom = rectangles.Max(o => o.Key.Bottom);
            foreach (var item in rectangles)
            {
                Rectangle rectangle = item.Key;
                DynamicModel panelInfo = item.Value;

                if (rectangle.Right != max_right)
                {
                    // Right neighbours are panels whose left edge is this panel's right edge and
                    // whose top lies in [Top, Bottom).
                    List<KeyValuePair<Rectangle, DynamicModel>> rightPann = rectangles.Where(o => o.Key.Left == rectangle.Right && o.Key.Top >= rectangle.Top && o.Key.Top < rectangle.Bottom).ToList();
                    // The LR call comes before the TB call for the same panel, so the strong-type
                    // check in the TB call can already see an LR mark set here.
                    FillCategory(specialType, strongType, rightPann, panelInfo, "LR", "TB", col_type);
                }
                if (rectangle.Bottom != max_bottom)
                {
                    // Lower neighbours, mirrored: top edge on this bottom edge, left inside [Left,
                    // Right).
                    List<KeyValuePair<Rectangle, DynamicModel>> rightPann = rectangles.Where(o => o.Key.Top == rectangle.Bottom && o.Key.Left >= rectangle.Left && o.Key.Left < rectangle.Right).ToList();
                    FillCategory(specialType, strongType, rightPann, panelInfo, "TB", "LR", col_type);
                }
            }

            foreach (var item in rectangles)
            {
                DynamicModel panelInfo = item.Value;
                // TB becomes the tens digit and LR the units digit; a missing counter counts as 0.
                if (!panelInfo.ContainsKey("LR") && !panelInfo.ContainsKey("TB"))
                {
                    panelInfo[key] = 0;
                }
                else if (!panelInfo.ContainsKey("LR") && panelInfo.ContainsKey("TB"))
                {
                    panelInfo[key] = _Value_To_Int(panelInfo["TB"]) * 10;
                }
                else if (panelInfo.ContainsKey("LR") && !panelInfo.ContainsKey("TB"))
                {
                    panelInfo[key] = panelInfo["LR"];
                }
                else
                {
                    panelInfo[key] = _Value_To_Int(panelInfo["TB"]) * 10 + _Value_To_Int(panelInfo["LR"]);
                }

                // Each counter is only ever 1 or 2, so both digits are in 0..2.
                int dec_high = _Value_To_Int(panelInfo[key]) / 10;
                int dec_low = _Value_To_Int(panelInfo[key]) % 10;

                // 0 stays "0", 1 becomes "A", 2 becomes "B"; TB=2 and LR=1 gives 21, then "BA".
                string high = (dec_high != 0 ? ((char)(dec_high - 1 + 'A')).ToString() : "0");
                string low = (dec_low != 0 ? ((char)(dec_low - 1 + 'A')).ToString() : "0");
                // The "F" suffix tests the literal type 6, not the configured strongType list.
                var val = high + low + (_Value_To_Int(panelInfo[col_type]) == 6 ? "F" : "");
                panelInfo[key] = val;
                // The temporary counters are removed so they do not stay on the panel models.
                panelInfo.Remove("LR");
                panelInfo.Remove("TB");
            }
        }

        /// <summary>
        /// Does nothing without neighbours. Otherwise it sets counter key on either the panel
        /// itself or on each neighbour: 1 on first marking, 2 on any later one.
        /// </summary>
        private static void FillCategory(string[] specialType, string[] strongType, List<KeyValuePair<Rectangle, DynamicModel>> nextRects, DynamicModel pannel, string key, string key1, string col_type)
        {
            if (nextRects.Any())
            {
                // A strong-type panel whose other-direction counter is not yet set marks itself.
                // If it was already marked it becomes 2 and returns early.
                if (strongType.Contains(pannel[col_type] + "") && !pannel.ContainsKey(key1))//强母线特殊
                {
                    if (pannel.ContainsKey(key))
                    {
                        pannel[key] = 2;
                        return;
                    }
                    pannel[key] = 1;
                }
                else if (nextRects.Any(o => specialType.Contains(o.Value[col_type] + "")))//相连下个面板中，有特殊行的
                {
                    // If any neighbour has a special type, the panel marks itself instead of its
                    // neighbours.
                    if (pannel.ContainsKey(key))
                        pannel[key] = 2;
                    else
                        pannel[key] = 1;
                }
                else//正常
                {
                    // Otherwise the neighbours are marked, so a panel right of one neighbour and
                    // below another gets LR from one side and TB from the other.
                    foreach (var tmpPanel in nextRects)
                    {
                        if (tmpPanel.Value.ContainsKey(key))
                            tmpPanel.Value[key] = 2;
                        else
                            tmpPanel.Value[key] = 1;
                    }
                }

            }
        }

        /// <summary>
        /// 读取数据库的数据重新排序
        /// </summary>
        /// <param name="layoutList"></param>
        /// <param name="panelInfoList"></param>
        /// <param name="col_orderId">面板区域中面板ID的名字</param>
        /// <returns></returns>
        public List<KeyValuePair<Rectangle, DynamicModel>> ConvertToRectangles(EpdList layoutList, EpdList panelInfoList, Point startPoint, string col_orderId, string col_width, string col_height)
        {
            // Every row is read against the union of keys from all rows, in first-seen order.
            List<string> keys = layoutList.SelectMany(o => o.Keys).Distinct().ToList();
            List<EpdList> panelLayoutList = new List<EpdList>();
            foreach (DynamicModel item in layoutList)
            {
                EpdList oneRow = new EpdList();
                panelLayoutList.Add(oneRow);
                for (int rowIndex = 0; rowIndex < keys.Count; rowIndex++)
                {
                    string key = keys[rowIndex];
                    // A missing or null cell adds a null placeholder. An ID of -1 adds nothing at
                    // all, which shifts the later cells of that row one place left.
                    if (item.ContainsKey(key) && item[key] != null)
                    {
                        int pannelId = _Value_To_Int(item[key]);
                        if (pannelId != -1)
                        {
                            // Single throws if no panel, or more than one, has this order ID.
                            DynamicModel singlePannel = panelInfoList.Single(o => _Value_To_Int(o[col_orderId]) == pannelId);
                            oneRow.Add(singlePannel);
                        }
                    }
                    else
                    {
                        oneRow.Add(null);
                    }
                }
            }

            Point currentPoint = startPoint;
            List<KeyValuePair<Rectangle, DynamicModel>> rectRow = new List<KeyValuePair<Rectangle, DynamicModel>>();
            for (int rowIndex = 0; rowIndex < panelLayoutList.Count; rowIndex++)
            {
                EpdList rowElement = panelLayoutList[rowIndex];
                // Each grid row starts again at startPoint; vertical placement comes from the
                // rectangles already placed.
                currentPoint = startPoint;
                int minColIndex = 0;
                //开始找到ok的矩形框
                for (int colIndex = 0; colIndex < rowElement.Count; colIndex++)
                {
                    // Leading null cells are skipped up to the first panel; if the row is all
                    // null, minColIndex stays 0.
                    if (rowElement[colIndex] != null)
                    {
                        minColIndex = colIndex;
                        break;
                    }
                    if (currentPoint.X == startPoint.X && currentPoint.Y == startPoint.Y)
                    {
                        // Only the first rectangle starting at startPoint.X moves the point, to
                        // its right edge and top. After that currentPoint.X has changed, so the
                        // inner test fails for the rest.
                        foreach (var item in rectRow.Select(o => o.Key).Where(o => o.Left == currentPoint.X).OrderBy(o => o.Left).ToList())
                        {
                            if (item.Left == currentPoint.X)
                            {
                                currentPoint = new Point(item.Right, item.Top);
                            }
                        }
                    }
                }

                //计差异高度
                for (int colIndex = minColIndex; colIndex < rowElement.Count; colIndex++)
                {
                    DynamicModel panelLayout = rowElement[colIndex];
                    if (panelLayout != null)
                    {
                        //如果上面有已经放置的矩形排列在一起，则把矩形的框框放置在已经放置的后面。
                        Rectangle maxRight = rectRow.Select(o => o.Key).Where(o => o.Left == currentPoint.X && o.Right > currentPoint.X).OrderByDescending(o => o.Top).FirstOrDefault();
                        // FirstOrDefault yields an empty Rectangle when nothing matches, so a
                        // width of 0 means no panel is above this point.
                        if (maxRight.Width != 0)
                        {
                            currentPoint = new Point(currentPoint.X, maxRight.Bottom);
                        }
                        //--------根据实际大小放置矩形框
                        Rectangle location = new Rectangle(currentPoint, new Size(_Value_To_Int(panelLayout[col_width]) * 10, _Value_To_Int(panelLayout[col_height]) * 10));
                        rectRow.Add(new KeyValuePair<Rectangle, DynamicModel>(location, panelLayout));
                        //下个矩形框的定位点
                        currentPoint = new Point(location.Right, location.Top);
                    }
                    else
                    {
                        //如果当前行没有矩形
                        List<Rectangle> currs = rectRow.Select(o => o.Key).Where(o => o.Left <= currentPoint.X && o.Right > currentPoint.X).OrderBy(o => o.Left).ToList();
                        // For a null cell the point steps right across rectangles that start
                        // exactly at the current X and share the lowest bottom. It stops at the
                        // first one that does not.
                        var maxBottom = currs.Any() ? currs.Max(o => o.Bottom) : 0;
                        foreach (var curr in currs)
                        {
                            if (curr.Bottom != maxBottom || curr.Left != currentPoint.X)
                                break;
                            currentPoint = new Point(currentPoint.X + curr.Width, curr.Y);
                        }
                    }
                }
            }

            // The rectangles come back in placement order, each paired with its panel row.
            return rectRow;
        }
    }
}
