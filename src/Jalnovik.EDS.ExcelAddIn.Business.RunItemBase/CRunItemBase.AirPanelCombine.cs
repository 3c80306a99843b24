/*
 * Rewrites an air panel layout in place. In each layout row, runs of adjacent panels that share
 * the combine type, height and top edge are re-split into even panels whose count is the run's
 * total width divided by the standard width, rounded up. Key/Value options can rename the columns
 * the method reads. Each layout row becomes a list of shared panel records with null placeholders;
 * runs are grouped and resized, repeated gaps squeezed, and panels after a gap aligned under the
 * panel above. list_layout and list_prop are then rebuilt and renumbered from that grid, with
 * ConvertToRectangles supplying geometry and FillCategory and FillFrameInfo finishing the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;
using Newtonsoft.Json;
using Jalnovik.EDS.ExcelAddIn.Core.Exception;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    public abstract partial class CRunItemBase:SystemFunctionLibrary
    {
        /// <summary>
        /// 优化调区板的排列（优先基于列优化）
        /// 先按布局的每一行分组，然后根据宽度、高度及TOP一致的区域 判断是否需要合并并重编调区板位置
        /// </summary>
        /// <param name="list_layout">布局表</param>
        /// <param name="list_prop">调区板属性表</param>
		/// <param name="list_option">
        /// Option列表：
		///		AIR_SECT_NO	默认为'AIR_SECT_NO'，风区的列名
        ///		COL	默认为'COL'，布局列名的前缀
		///		ORDER_ID	默认为"ORDER_ID"，调区板的ID
		///		HEIGHT	默认为'HEIGHT'，高度
		///		WIDTH	默认为'WIDTH'，宽度
		///		TYPE	类别，默认为“TYPE”
		///		COMBINE_TYPE	合并的类别，默认为0
		///		STD_WIDTH	合并后的标准宽度，默认为11
		///		IGNORE_SECT_TYPE	忽略的风区，用来判定满足合并条件而不进行合并，默认"D,E,F,G,H,I,J"
		/// </param>
        /// <returns>null</returns>
		public string TextAirCombinePanel(EpdList list_layout, EpdList list_prop, EpdList list_option)
        { 
            // Any exception, including a Single lookup that finds no match or several matches, is
            // rethrown wrapped in EpdBusinessException.
            try
            {
				// One list per layout row, holding a panel record or a null placeholder per grid
				// position; every later step edits this grid.
				List<EpdList> col=new List<EpdList>();
				// A missing or empty layout or property table ends the call at once and leaves
				// both lists untouched.
				if(list_layout == null || list_layout.Empty() || list_prop == null || list_prop.Empty())
					return null;
				
				//option键
				string col_airId="AIR_SECT_NO";
				string col_orderId="ORDER_ID";
				string col_height="HEIGHT";
				string col_width="WIDTH";
				string col_type="TYPE";
				string col_col="COL";	
				
				int combType=0;
				int standardWidth=11;
                //合并忽略的类型
				string[] ignoreSectTypes="D,E,F,G,H,I,J".Split(new[]{ ',' }, StringSplitOptions.RemoveEmptyEntries);
				// An option row needs both Key and Value; an empty text value, or an integer that
				// converts to -1, keeps the default, and unknown keys are ignored.
				if(list_option!=null){
					foreach(DynamicModel row in list_option){
						if(row.ContainsKey("Key") && row.ContainsKey("Value")){
							if(string.Concat(row["Key"])=="AIR_SECT_NO"){
								string temp=string.Concat(row["Value"]);
								if(!string.IsNullOrEmpty(temp))
									col_airId=temp;
							}else if(string.Concat(row["Key"])=="ORDER_ID"){
								string temp=string.Concat(row["Value"]);
								if(!string.IsNullOrEmpty(temp))
									col_orderId=temp;
							}else if(string.Concat(row["Key"])=="HEIGHT"){
								string temp=string.Concat(row["Value"]);
								if(!string.IsNullOrEmpty(temp))
									col_height=temp;
							}else if(string.Concat(row["Key"])=="WIDTH"){
								string temp=string.Concat(row["Value"]);
								if(!string.IsNullOrEmpty(temp))
									col_width=temp;
							}else if(string.Concat(row["Key"])=="TYPE"){
								string temp=string.Concat(row["Value"]);
								if(!string.IsNullOrEmpty(temp))
									col_type=temp;
							}else if(string.Concat(row["Key"])=="COL"){
								string temp=string.Concat(row["Value"]);
								if(!string.IsNullOrEmpty(temp))
									col_col=temp;
							}else if(string.Concat(row["Key"])=="COMBINE_TYPE"){
								int temp=_Value_To_Int(string.Concat(row["Value"]));
								if(temp!=-1)
									combType=temp;
							}else if(string.Concat(row["Key"])=="STD_WIDTH"){
								int temp=_Value_To_Int(string.Concat(row["Value"]));
								if(temp!=-1)
									standardWidth=temp;
							}else if(string.Concat(row["Key"])=="STD_HEIGHT"){
								int temp=_Value_To_Int(string.Concat(row["Value"]));
								if(temp!=-1){
								}
							}else if(string.Concat(row["Key"])=="IGNORE_SECT_TYPE"){
								// The given list replaces the defaults entirely and is split on
								// commas without trimming, so "D, E" holds " E" with its space.
								string temp=string.Concat(row["Value"]);
								if(!string.IsNullOrEmpty(temp))
									ignoreSectTypes=temp.Split(new[]{ ',' }, StringSplitOptions.RemoveEmptyEntries);
							}
                        }
					}
				}
                // Rectangles for the incoming layout; only their Top is used below, to require
                // equal top edges within a run.
                List<KeyValuePair<Rectangle, DynamicModel>> rects = this.ConvertToRectangles(list_layout, list_prop, new Point(0,0), col_orderId, col_width, col_height);
				//整列，空则用NULL占位
				for(int i=0;i<list_layout.Count;i++){
                    DynamicModel temp = list_layout[i];
                    // Grid positions follow the order in which the row's keys are enumerated, and
                    // j becomes the panel's ColumnId.
                    List<string> distinctKeys = temp.Select<KeyValuePair<string, object>, string>(o => o.Key).Distinct().ToList();
					EpdList tempCol=new EpdList();
					col.Add(tempCol);
					for(int j=0;j<distinctKeys.Count;j++){					
						string distinctKey = distinctKeys[j];
						// A null or "NA" cell becomes a null placeholder so that positions stay
						// aligned.
						if(temp.ContainsKey(distinctKey) && temp[distinctKey] != null && string.Concat(temp[distinctKey])!="NA" ){
							int pannelId=_Value_To_Int(temp[distinctKey]);
                            // The cell must match exactly one property row by converted ORDER_ID;
                            // RowId and ColumnId are written onto that shared record, and later
                            // steps use ColumnId to find its slot.
                            DynamicModel pannel = list_prop.Single(o => _Value_To_Int(o[col_orderId]) == pannelId);
							pannel["RowId"]=i;
							pannel["ColumnId"]=j;
							tempCol.Add(pannel);
						}else{
							tempCol.Add(null);
						}
					}
                }
				//分组
				foreach(EpdList cols in col){
					//图分组
					List<EpdList> subCols=new List<EpdList>();
					EpdList sub=null;
					//上一个高度
					double? preHeight=-1;
					//上一个TOP
					double? preTop=-1;
					foreach(DynamicModel pannel in cols){
						if(pannel!=null){
							if(sub==null){
								sub=new EpdList();
								subCols.Add(sub);
							}
							int type=_Value_To_Int(pannel[col_type]);
							int height=_Value_To_Int(pannel[col_height]);
							object airSectNo=pannel[col_airId];
                            KeyValuePair<Rectangle, DynamicModel> rectangle = rects.FirstOrDefault(p => p.Value != null && p.Value.ContainsKey(col_orderId) && p.Value[col_orderId] == pannel[col_orderId]);
							Rectangle rect = rectangle.Key;
							int top = rect.Top;
							
							//跟上一个的高度与top一样，并且可以合并面积一样，则合并
							if(type==combType && (height == preHeight || preHeight == -1) && (top == preTop || preTop == -1) && !ignoreSectTypes.Contains(airSectNo)){
								sub.Add(pannel);
                            }else{
								// Otherwise a new run starts; a panel that can't be merged leaves
								// it empty, which the filter below drops.
								sub= new EpdList();
								subCols.Add(sub);
								if(type==combType && !ignoreSectTypes.Contains(airSectNo))
									sub.Add(pannel);
                            }
							// The previous values are updated for every non-null panel, mergeable
							// or not.
							preHeight=height;
							preTop=top;
						}else{
							// A gap ends the run but keeps preHeight and preTop, so the panel
							// after a gap is still compared with the one before it.
							sub=null;
						}
					}
                    // Keeps runs of two or more panels and single panels wider than the standard
                    // width; at standard 11 a lone 8-wide panel stays as it is, while a lone
                    // 25-wide one is split.
                    subCols = subCols.Where(o => o!=null && (o.Count > 1 || (o.Count == 1 && _Value_To_Int(o[0][col_width])>standardWidth))).ToList();
					foreach(EpdList subCol in subCols){
						int height = _Value_To_Int(subCol[0][col_height]);
                        int orderId = _Value_To_Int(subCol[0][col_orderId]);
                        //重新合并，根据重编号后的标准尺寸
                        int widthTotal = subCol.Sum(o => _Value_To_Int(o[col_width]));
						if(widthTotal>standardWidth ||(widthTotal<=standardWidth && subCol.Count>1)){
							// widthTotal divided by the standard width, rounded up: at standard
							// 11, widths 6+6+6 give 18, 18%11=7, so (18+4)/11=2 panels.
							int widthNum = widthTotal%standardWidth==0?(widthTotal/standardWidth):(widthTotal+(standardWidth - (widthTotal%standardWidth)))/standardWidth;
							// When the count already matches, such as two 6-wide panels (12 gives
							// 2), the run is left unchanged.
							if(widthNum!=subCol.Count){		
								//先删除cols中对应位置
                                foreach(DynamicModel pannel in subCol)
                                {
                                    // The old panels' slots are blanked first; the records keep
                                    // their old ColumnId, which firstColumnId reads later.
                                    cols[_Value_To_Int(pannel["ColumnId"])] = null;
                                }
								// Growing inserts the extra null slots into every layout row, at
								// the run's last column index (or at the end when that is the
								// row's last slot or beyond), then renumbers ColumnId on the
								// records still in each row.
								if(widthNum>subCol.Count){
                                    foreach (EpdList col1 in col)
                                    {
                                        if (subCol.Max(o => _Value_To_Int(o["ColumnId"])) + 1 < col1.Count)
                                        {
                                            col1.InsertRange(subCol.Max(o => _Value_To_Int(o["ColumnId"])), new DynamicModel[widthNum - subCol.Count]);
                                            for (int z = 0; z < col1.Count; z++)
                                            {
                                                if (col1[z] != null)
                                                    col1[z]["ColumnId"] = z;
                                            }
                                        }
                                        else
                                        {
                                            col1.AddRange(new DynamicModel[widthNum - subCol.Count]);
                                            for (int z = 0; z < col1.Count; z++)
                                            {
                                                if (col1[z] != null)
                                                    col1[z]["ColumnId"] = z;
                                            }
                                        }
                                    }
								}else{
									//调区板尺寸小于标准尺寸，多余的删除
									cols.RemoveRange(subCol.Min(o=>_Value_To_Int(o["ColumnId"])),subCol.Count-widthNum);
									for(int z=0;z<cols.Count;z++){										
										if(cols[z]!=null)
											cols[z]["ColumnId"]=z;
									}
								}
								// subCol[0] is the leftmost panel, and its old ColumnId still
								// marks the run's start because insertions land at or after that
								// slot and removals begin there, leaving widthNum blank slots from
								// it.
								int firstColumnId=_Value_To_Int(subCol[0]["ColumnId"]);
								//添加新的
								EpdList newSubCol=new EpdList();
								// Each new panel gets the total divided by widthNum rounded up,
								// and the last takes the remainder: 25 at standard 11 gives
								// widthNum 3, newWidth (25-1+3)/3=9, widths 9, 9 and 7.
								int newWidth=widthTotal%widthNum==0?(widthTotal/widthNum):(widthTotal-(widthTotal%widthNum)+widthNum)/widthNum;
								for(int i=0;i<widthNum;i++){
									int tempWidth=newWidth;
									if(i==widthNum-1){
										tempWidth=widthTotal-newWidth*(widthNum-1);
                                    }
                                    // New records carry only the first old panel's order id, the
                                    // height, the width and the combine type; they join list_prop
                                    // when it is refilled below.
                                    DynamicModel pannel = new DynamicModel();
									pannel[col_orderId]=orderId;
									pannel[col_height]=height;
									pannel[col_width]=tempWidth;
									pannel[col_type]=combType;
									newSubCol.Add(pannel);
                                    cols[firstColumnId + i] = pannel;
								}
							}
						}
					}
				}
				//删除无效的
				int cols1=1;
				foreach(EpdList subCol in col)
				{
					// Each run of consecutive nulls in a row is cut to one, with indices removed
					// from the highest down so earlier ones stay valid; [A, null, null, null, B]
					// becomes [A, null, B].
					bool lastIsNull=false;
					int i=0;
					List<int> removeIndx=new List<int>();
					foreach(DynamicModel com in subCol.ToList()){
						if(com==null){
							if(!lastIsNull){
								lastIsNull=true;
							}else{
								removeIndx.Add(i);
							}
						}else{
							lastIsNull=false;
						}
						i++;
					}
					removeIndx= removeIndx.OrderByDescending(o=>o).ToList();
					foreach(int index in removeIndx){
						if(subCol.Count>index && index>=0)
							subCol.RemoveAt(index);
					}
				}
				// Length of the longest row, so the loop below runs over grid positions.
				int rows=col.Max(o=>o.Count);
				// list_prop is refilled position by position across the rows, so ids 1, 2, 3 run
				// down the first position of every row before the second.
				list_prop.Clear();
				//添加引用
				for(int i=0;i<rows;i++){
					foreach(EpdList subCol in col){
						if(subCol.Count>i){
                            DynamicModel com = subCol[i];
							if(com!=null){
								com[col_orderId]=cols1;
								list_prop.Add(com);
								cols1++;
							}
                        }
					}
				}
				//覆盖字幅表
				list_layout.Clear();
				// Keys are col_col plus the 1-based position, e.g. "COL1", holding the new id or
				// null, so the next ConvertToRectangles call sees the combined panels.
				foreach(EpdList comCol in col)
				{
                    DynamicModel newRow = new DynamicModel();
					for(int i=0;i<comCol.Count;i++){
                        DynamicModel com = comCol[i];						
						if(com!=null){
							newRow[col_col+(i+1)]=_Value_To_Int(com[col_orderId]);
						}else{	
							newRow[col_col+(i+1)]=null;
						}
					}
					list_layout.Add(newRow);
				}
				//补小leg的数量
                rects = this.ConvertToRectangles(list_layout, list_prop, new Point(0, 0), col_orderId, col_width, col_height);
                // From the second row on, a panel that follows a gap is shifted right under the
                // nearest panel above with the same left edge: a panel at index 2 below one at
                // index 4 gets two nulls inserted at index 1, and i jumps to 4.
                for (int indx1=1;indx1<col.Count;indx1++)
				{
                    EpdList subCol = col[indx1];
					for(int i=1;i<subCol.Count;i++)
					{
                        DynamicModel com = subCol[i];
                        DynamicModel lastCom = subCol[i - 1];
						if(com!=null && lastCom==null){
                            KeyValuePair<Rectangle, DynamicModel> rectangle = rects.FirstOrDefault(o => o.Value[col_orderId] == com[col_orderId]);
                            Rectangle rect = rectangle.Key;
                            if (!rect.IsEmpty)
                            {
                                var tempRects = rects.Where(o => o.Key.Left == rectangle.Key.Left && o.Key.Top < rectangle.Key.Top).OrderByDescending(o => o.Key.Top).FirstOrDefault();
                                rect = tempRects.Key;
                                if (!rect.IsEmpty)
                                {
                                    // Single requires the panel above to appear in exactly one
                                    // row.
                                    EpdList tempCol = col.Single(o => o.Any(p => p!=null && p[col_orderId] == tempRects.Value[col_orderId]));
                                    DynamicModel lastCom1 = tempCol.Single(p => p!=null && p[col_orderId] == tempRects.Value[col_orderId]);
                                    int index = tempCol.IndexOf(lastCom1);
                                    int num = index - i;

                                    subCol.InsertRange(i-1, new DynamicModel[num]);
                                    i = index;
                                }
                            }
						}
					}
                }
                // Rebuilt again to include the inserted gaps, one model per row.
                list_layout.Clear();
                //补位
                int cols2 = col.Max(o => o.Count);
                int cols3 = 1;
                // Ids again run down each position across the rows before moving right; a row
                // shorter than a position gets no key for it.
                for (int indx = 0; indx < cols2; indx++)
                {
                    for (int colIndx = 0; colIndx < col.Count; colIndx++)
                    {
                        if (list_layout.Count <= colIndx)
                        {
                            list_layout.Add(new DynamicModel());
                        }
                        DynamicModel comList = list_layout[colIndx];
                        EpdList subCol = col[colIndx];
                        if (subCol.Count > indx)
                        {
                            DynamicModel com = subCol[indx];
                            if (com != null)
                            {
                                // These are the same record objects held in list_prop, so this
                                // renumbers list_prop too; the RowId and ColumnId helpers are
                                // dropped from the output.
                                com[col_orderId] = cols3;
                                com.Remove("RowId");
                                com.Remove("ColumnId");
                                cols3++;
                                comList[col_col + (indx + 1)] = com[col_orderId];
                            }
                            else
                            {
                                comList[col_col + (indx + 1)] = null;
                            }
                        }
                    }
                }
                // Rectangles for the final layout, sorted top to bottom and then left to right,
                // before FillCategory and FillFrameInfo use them.
                rects = this.ConvertToRectangles(list_layout, list_prop, new Point(0, 0), col_orderId, col_width, col_height);
                rects = rects.OrderBy(o => o.Key.Top).ThenBy(o => o.Key.Left).ToList();
                this.FillCategory(rects, list_option, col_type);
                FillFrameInfo(rects, list_option);
                // list_prop is reordered in place by the final id, so callers holding the list see
                // the sorted records.
                List<DynamicModel> props = list_prop.OrderBy(o => o[col_orderId]).ToList();
                list_prop.Clear();
                foreach(DynamicModel prop in props)
                {
                    list_prop.Add(prop);
                }
                // Results come back only through the changed lists; the return value is always
                // null.
                return null;
            }
			catch(System.Exception ex){
				throw new EpdBusinessException("convert failed!",ex);
			}
    }
    }
}
