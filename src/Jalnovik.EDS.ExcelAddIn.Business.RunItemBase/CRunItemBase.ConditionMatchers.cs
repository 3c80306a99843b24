/*
 * Helpers that capture state for the predicates used to evaluate item conditions. Reader classes
 * turn an item reference into its value as text through the run item's GetItemValue. Matcher
 * classes test a string or nullable double against a stored value, set, range or step. Readers
 * share one ParseContext by reference and count their calls in position, so item-type parsing runs
 * only on a reader's first call. A matcher's fields must be set before its methods are used as
 * predicates.
 */
using System;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using Jalnovik.EDS.ExcelAddIn.Core;
using System.Xml.Serialization;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    public abstract partial class CRunItemBase : SystemFunctionLibrary
    {
        /// <summary>
        /// Bundles the compute type, parser and run item, so that several readers can read and
        /// update one shared state object.
        /// </summary>
        private sealed class ParseContext
        {
            public CommaExpressItemComputeType itemType;
            public ExpressionParse parser;
            public CRunItemBase runItem;
        }
        private sealed class ItemValueReader
        {
            public int position;
            public ParseContext context;
            /// <summary>
            /// On the first call only, and only when the shared type is MustInto, this strips the
            /// type from o and writes the parsed type back into the context, so later readers of
            /// that context see the new type. It returns null when the lookup fails or yields null;
            /// otherwise concatenating with "" turns the value into text.
            /// </summary>
            internal string ReadItemValue(string o)
            {
                if (position == 0 && context.itemType == CommaExpressItemComputeType.MustInto)
                {
                    o = context.parser.ParseItemType(o, ref context.itemType);
                }
                object objVal = null;
                // Increments on every call, even when the lookup fails, so parsing happens at most
                // once per reader instance.
                position++;
                if (context.runItem.GetItemValue(o, out objVal) && objVal != null)
                {
                    return objVal + "";
                }
                return null;
            }
        }

        private sealed class StringMatcher
        {
            public string tempV;
            internal bool NotEqual(string o)
            {
                // String == compares by value, and two nulls count as equal.
                return o != this.tempV;
            }
            internal bool IsEqual(string o)
            {
                return o == this.tempV;
            }
        }
        private sealed class StringSetMatcher
        {
            public string[] tempVal;
            /// <summary>
            /// The set is searched with LINQ Contains under default string equality, so tempVal
            /// must not be null.
            /// </summary>
            internal bool NotContained(string o)
            {
                return !tempVal.Contains(o);
            }
            internal bool IsContained(string o)
            {
                return tempVal.Contains(o);
            }
        }
        private sealed class FirstItemValueReader
        {
            public int position;
            public ParseContext context;
            internal string ReadItemValue(string o)
            {
                object objVal = null;
                // Unlike ItemValueReader, the parsed type goes into this discarded local, so
                // context.itemType stays MustInto for other readers.
                CommaExpressItemComputeType tInto = default(CommaExpressItemComputeType);
                if (position == 0 && context.itemType == CommaExpressItemComputeType.MustInto)
                {
                    o = context.parser.ParseItemType(o, ref tInto);
                }
                position++;
                if (context.runItem.GetItemValue(o, out objVal) && objVal != null)
                {
                    return objVal + "";
                }
                return null;
            }
        }
        /// <summary>
        /// Comparisons on double? are lifted, so a null o makes every method here return false.
        /// Names give the left and right bracket kinds. Methods ending in Left or Right test only
        /// that one bound.
        /// </summary>
        private sealed class NumberMatcher
        {
            public double tempD;
            internal bool EqualsValue(double? o)
            {
                return o == tempD;
            }
            public double rightV;
            internal bool OpenOpenRight(double? o)
            {
                return o < rightV;
            }
            public double leftV;
            internal bool OpenOpenLeft(double? o)
            {
                return o > leftV;
            }
            internal bool OpenOpenBoth(double? o)
            {
                return o > leftV && o < rightV;
            }
            internal bool OpenClosedRight(double? o)
            {
                return o <= rightV;
            }
            internal bool OpenClosedLeft(double? o)
            {
                return o > leftV;
            }
            internal bool OpenClosedBoth(double? o)
            {
                return o > leftV && o <= rightV;
            }
            internal bool ClosedOpenRight(double? o)
            {
                return o < rightV;
            }
            internal bool ClosedOpenLeft(double? o)
            {
                return o >= leftV;
            }
            internal bool ClosedOpenBoth(double? o)
            {
                return o >= leftV && o < rightV;
            }
            internal bool ClosedClosedRight(double? o)
            {
                return o <= rightV;
            }
            internal bool ClosedClosedLeft(double? o)
            {
                return o >= leftV;
            }
            internal bool ClosedClosedBoth(double? o)
            {
                return o >= leftV && o <= rightV;
            }
            /// <summary>
            /// Step methods use leftV1 and rightV1, not leftV and rightV, so those fields must be
            /// set separately.
            /// </summary>
            public double rightV1;
            public double step;
            internal bool OpenOpenRightStep(double? o)
            {
                // With no left bound, the step is counted from zero. For example, with step 5 and
                // rightV1 20, o = 15 passes and o = 12 fails.
                return o < rightV1 && o % step == 0;
            }
            public double leftV1;
            internal bool OpenOpenLeftStep(double? o)
            {
                // With a left bound, the step is counted from leftV1. For example, with leftV1 1
                // and step 2, (5 - 1) % 2 is 0, so 5 passes, while 4 fails. A step of 0 makes the
                // remainder NaN, so no value passes.
                return o > leftV1 && (o - leftV1) % step == 0;
            }
            internal bool OpenOpenStepOnly(double? o)
            {
                // No bounds apply, only divisibility from zero. With step 3, both 6 and -3 pass,
                // because -3 % 3 is -0, which equals 0.
                return o % step == 0;
            }
            internal bool OpenOpenBothStep(double? o)
            {
                return o > leftV1 && o < rightV1 && (o - leftV1) % step == 0;
            }
            internal bool OpenClosedRightStep(double? o)
            {
                return o <= rightV1 && o % step == 0;
            }
            internal bool OpenClosedLeftStep(double? o)
            {
                return o > leftV1 && (o - leftV1) % step == 0;
            }
            internal bool OpenClosedStepOnly(double? o)
            {
                return o % step == 0;
            }
            internal bool OpenClosedBothStep(double? o)
            {
                return o > leftV1 && o <= rightV1 && (o - leftV1) % step == 0;
            }
            internal bool ClosedOpenRightStep(double? o)
            {
                return o < rightV1 && o % step == 0;
            }
            internal bool ClosedOpenLeftStep(double? o)
            {
                return o >= leftV1 && (o - leftV1) % step == 0;
            }
            internal bool ClosedOpenStepOnly(double? o)
            {
                return o % step == 0;
            }
            internal bool ClosedOpenBothStep(double? o)
            {
                return o >= leftV1 && o < rightV1 && (o - leftV1) % step == 0;
            }
        }
    }

}
