/*
 * Stamps frame data into the DynamicModel paired with each rectangle of a layout. Six target key
 * names start as IF_ names and can be renamed through Key/Value entries in the option list. A
 * column pass splits rectangles that share a Left edge into vertically touching runs and gives
 * each run's first rectangle RIGHT, a type flag and a length in tenths. It also records each run's
 * right-edge segment. A row pass then does the same horizontally with BOTTOM, splitting runs where
 * a recorded segment meets a joint, so the column pass must come first.
 */
using System;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;
using System.Drawing;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    public abstract partial class CRunItemBase : SystemFunctionLibrary
    {
        /// <summary>
        /// Results go into the DynamicModel of each input pair, so the caller sees them through
        /// those shared models; the rectangles are not changed.
        /// </summary>
        private void FillFrameInfo(List<KeyValuePair<Rectangle, DynamicModel>> rectangles, EpdList list_option)
        {
            #region LOCATION1 LOCATION2 TYPE1 TYPE2 LENGTH1 LENGTH2
            // Each default name is replaced by a non-empty Value from an option entry with a
            // matching Key; a later matching entry overrides an earlier one.
            string IF_LOCATION1 = "IF_LOCATION1";
            string IF_LOCATION2 = "IF_LOCATION2";
            string IF_TYPE1 = "IF_TYPE1";
            string IF_TYPE2 = "IF_TYPE2";
            string IF_LENGTH1 = "IF_LENGTH1";
            string IF_LENGTH2 = "IF_LENGTH2";
            if (list_option != null)
            {
                // Entries lacking Key or Value are skipped; appending "" turns a null Key or Value
                // into an empty string, so a null Value keeps the default.
                foreach (DynamicModel item in list_option)
                {
                    if (item.ContainsKey("Key") && item.ContainsKey("Value") && item["Key"] + "" == "IF_LOCATION1")
                    {
                        string val = item["Value"] + "";
                        if (!string.IsNullOrEmpty(val))
                        {
                            IF_LOCATION1 = val;
                        }
                    }
                    if (item.ContainsKey("Key") && item.ContainsKey("Value") && item["Key"] + "" == "IF_LOCATION2")
                    {
                        string val = item["Value"] + "";
                        if (!string.IsNullOrEmpty(val))
                        {
                            IF_LOCATION2 = val;
                        }
                    }
                    if (item.ContainsKey("Key") && item.ContainsKey("Value") && item["Key"] + "" == "IF_TYPE1")
                    {
                        string val = item["Value"] + "";
                        if (!string.IsNullOrEmpty(val))
                        {
                            IF_TYPE1 = val;
                        }
                    }
                    if (item.ContainsKey("Key") && item.ContainsKey("Value") && item["Key"] + "" == "IF_TYPE2")
                    {
                        string val = item["Value"] + "";
                        if (!string.IsNullOrEmpty(val))
                        {
                            IF_TYPE2 = val;
                        }
                    }
                    if (item.ContainsKey("Key") && item.ContainsKey("Value") && item["Key"] + "" == "IF_LENGTH1")
                    {
                        string val = item["Value"] + "";
                        if (!string.IsNullOrEmpty(val))
                        {
                            IF_LENGTH1 = val;
                        }
                    }
                    if (item.ContainsKey("Key") && item.ContainsKey("Value") && item["Key"] + "" == "IF_LENGTH2")
                    {
                        string val = item["Value"] + "";
                        if (!string.IsNullOrEmpty(val))
                        {
                            IF_LENGTH2 = val;
                        }
                    }
                }
            }
            //LENGTH1
            var minLeft = rectangles.Min(p => p.Key.Left);
            // An empty rectangles list throws InvalidOperationException here, as Min and Max need
            // at least one element.
            var minTop = rectangles.Min(p => p.Key.Top);
            var maxRight = rectangles.Max(p => p.Key.Right);
            var maxBottom = rectangles.Max(p => p.Key.Bottom);
            var leftLocations = new List<KeyValuePair<Point, Point>>();
            // Only Left edges shared by two or more rectangles form a column; a rectangle alone at
            // its Left gets no location 1 data.
            var rColumns = rectangles.GroupBy(p => p.Key.Left).Where(p => p.Count() > 1).OrderBy(p => p.Key).ToList();
            foreach (var item in rColumns)
            {
                var items = item.ToList().OrderBy(p => p.Key.Top).ToList();
                var first = new KeyValuePair<Rectangle, DynamicModel>();
                int totalLength = 0;
                // mintop is the Top a rectangle needs to continue the current run; it starts at
                // the highest Top and moves to each rectangle's Bottom.
                var mintop = items.Min(p => p.Key.Top);
                foreach (var item1 in items)
                {
                    // A match means the rectangle touches the one above, so it joins the run
                    // headed by first.
                    if (item1.Key.Top == mintop)
                    {
                        if (first.Value == null) first = item1;
                    }
                    else
                    {
                        // A gap closes the run: its head gets the values and the run's right-edge
                        // segment is kept for the row pass.
                        if (first.Value != null)
                        {
                            first.Value[IF_LOCATION1] = "RIGHT";
                            // Lengths are divided by 10 with integer truncation, and type is 0
                            // only when that value is under 20 and no more than the head's height.
                            // Example: heights 50 and 50 stacked from Top 0 give totalLength 100
                            // and length 10; since 10 < 20 and 10 <= 50, type is 0.
                            first.Value[IF_TYPE1] = totalLength / 10 < 20 && totalLength / 10 <= first.Key.Height ? 0 : 1;
                            first.Value[IF_LENGTH1] = totalLength / 10;
                            leftLocations.Add(new KeyValuePair<Point, Point>(new Point(first.Key.Right, first.Key.Top), new Point(first.Key.Right, first.Key.Top + totalLength)));
                        }
                        first = item1;
                        totalLength = 0;
                    }

                    totalLength = totalLength + item1.Key.Height;

                    // The last rectangle must close the open run itself, because no later gap
                    // will.
                    if (items.IndexOf(item1) == items.Count - 1)
                    {
                        first.Value[IF_LOCATION1] = "RIGHT";
                        first.Value[IF_TYPE1] = totalLength / 10 < 20 && totalLength / 10 <= first.Key.Height ? 0 : 1;
                        first.Value[IF_LENGTH1] = totalLength / 10;
                        leftLocations.Add(new KeyValuePair<Point, Point>(new Point(first.Key.Right, first.Key.Top), new Point(first.Key.Right, first.Key.Top + totalLength)));
                    }
                    mintop = item1.Key.Bottom;
                }
            }
            //LENGTH2
            var rRows = rectangles.GroupBy(p => p.Key.Top).Where(p => p.Count() > 1).OrderBy(p => p.Key).ToList();
            foreach (var item in rRows)
            {
                var items = item.ToList().OrderBy(p => p.Key.Left).ToList();
                // currentRight is the Left a rectangle needs to continue the run; it moves to each
                // rectangle's Right.
                var currentRight = items.Min(p => p.Key.Left);
                var first = new KeyValuePair<Rectangle, DynamicModel>();
                int totalLength = 0;
                foreach (var item1 in items)
                {
                    // A touching rectangle still starts a new run when a recorded column segment
                    // begins or ends at the joint point (currentRight, row Top), so a vertical
                    // divider splits the bottom run.
                    if (item1.Key.Left == currentRight && !leftLocations.Any(p => p.Key == new Point(currentRight, item.Key) || p.Value == new Point(currentRight, item.Key)))
                    {
                        if (first.Value == null) first = item1;
                    }
                    else
                    {
                        if (first.Value != null)
                        {
                            first.Value[IF_LOCATION2] = "BOTTOM";
                            // Here type only compares the truncated length with 20. Example:
                            // widths 120 and 90 give 210, so the length is 21 and the type is 1.
                            first.Value[IF_TYPE2] = totalLength / 10 < 20 ? 0 : 1;
                            first.Value[IF_LENGTH2] = totalLength / 10;
                        }
                        first = item1;
                        totalLength = 0;
                    }
                    totalLength = totalLength + item1.Key.Width;
                    // Closes the open run at the row's end, as in the column pass.
                    if (items.IndexOf(item1) == items.Count - 1)
                    {
                        first.Value[IF_LOCATION2] = "BOTTOM";
                        first.Value[IF_TYPE2] = totalLength / 10 < 20 ? 0 : 1;
                        first.Value[IF_LENGTH2] = totalLength / 10;
                    }
                    currentRight = item1.Key.Right;
                }
            }
            #endregion
        }
    }
}
