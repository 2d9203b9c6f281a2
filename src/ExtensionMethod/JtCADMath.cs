using System;
using System.Collections.Generic;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADMath
    {
        /// <summary>
        /// 
        /// 保留小数位数
        /// </summary>
        /// <param name="nowValue"></param>
        /// <param name="indexf"></param>
        /// <returns>返回需要的小数位数</returns>
        public static double SubDouble(this double  nowValue,int indexf)
        {
            #region test
            // The fraction length is counted on the text written without exponent form, whose
            // decimal separator depends on the current culture.
            string text = nowValue.ToString("0." + new string('#', 339));
            int flength = text.Length - text.IndexOf(".") - 1;
            // When there is no '.', or fewer fraction digits than asked for, the value is returned
            // unchanged.
            if (text.IndexOf(".") < 0 || flength < indexf)
                return nowValue;
            else
            {
                // This truncates rather than rounds. For example, 3.14159 with indexf 2 keeps
                // "3.14" and returns 3.14.
                return double.Parse(text.Substring(0, text.IndexOf('.') + indexf + 1));
            }
            #endregion
        }
        /// <summary>
        /// 去除默认结合2005相机点的科学计数法
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double RepairE(this double value)
        {
            string str = value.ToString();
            // Only values whose text has a negative exponent, tiny values such as 1E-10, are forced
            // to 0.
            if (str.Contains("E")&&str.Contains("E-"))
                return 0;
            else
                return value;
        }

        /// <summary>
        /// 是否为整数
        /// 不可为小数点后跟0
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsInteger(this double value)
        {
            // This is a text test on the default formatting. A whole value prints with no '.', so
            // 5.0 counts as an integer and 5.5 does not.
            if (value.ToString().Contains("."))
                return false;
            else
                return true;
        }
        /// <summary>
        /// 长度是否相等
        /// </summary>
        /// <param name="tol"></param>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <returns></returns>
        public static bool IsEqualPoint(this Autodesk.AutoCAD.Geometry.Tolerance tol,double d1,double d2)
        {
            return Math.Abs(d1 - d2) < tol.EqualPoint;
        }

        /// <summary>
        /// 获取相同的字符
        /// </summary>
        /// <param name="name1"></param>
        /// <param name="name2"></param>
        /// <returns></returns>
        public static string GetAllResemblance(this string name1, string name2)
        {
            Dictionary<int, char> name1Vessel = new Dictionary<int, char>();
            List<int> errorLocation = new List<int>();
            for (int i = 0; i < name1.Length; i++)
            {
                name1Vessel.Add(i, name1[i]);
                bool matched = false;
                for (int b = 0; b < name2.Length; b++)
                {
                    // The inner loop only matches when b equals i, so this is a same-position
                    // comparison. Characters past the end of name2 never match.
                    if (name1[i].Equals(name2[b]) && i == b)
                    {
                        matched = true;
                    }
                }
                if (matched == false)
                    errorLocation.Add(i);
            }
            string resultStr = "";
            foreach (var item in name1Vessel)
            {
                // This keeps name1's characters that match at the same index, in order. For
                // example, "A1B" and "A2B" give "AB".
                if (!errorLocation.Contains(item.Key))
                {
                    resultStr += item.Value.ToString();
                }
            }
            return resultStr;
        }

        /// <summary>
        /// 查找指定字符出现的所有位置，按照顺序排列
        /// </summary>
        /// <param name="varChar">一个csting中Index里只能查找第一次出现的字符</param>
        /// <param name="character">需要查找的指定字符</param>
        /// <returns></returns>
        public static List<int> IndexsOf(this string varChar,char character)
        {
            List<int> indexs = new List<int>();
            for (int i = 0; i < varChar.Length; i++)
            {
                if (varChar[i].Equals(character))
                {
                    indexs.Add(i);
                }
            }
            return indexs;
        }
        /// <summary>
        /// 匹配同一位置相同的字符
        /// </summary>
        /// <param name="names"></param>
        /// <returns></returns>
        public static string GetAllResemblance(this List<string> names)
        {
            // This throws on an empty list. The first pass compares names[0] with itself, which
            // leaves it unchanged.
            string rightName = names[0].ToString();
            for (int i = 0, L = names.Count; i < L; i++)
            {
                rightName = rightName.GetAllResemblance(names[i]);
            }
            return rightName;
        }
        /// <summary>
        /// 获取第一个不相同的字符之前的相同字符
        /// </summary>
        /// <param name="name1"></param>
        /// <param name="name2"></param>
        /// <returns></returns>
        public static string GetFirstResemblance(this string name1, string name2)
        {
            int firstError = -1;
            string resultStr1;

            for (int i = 0; i < name1.Length; i++)
            {
                bool matched = false;
                for (int b = 0; b < name2.Length; b++)
                {
                    if (name1[i].Equals(name2[b]) && i == b)
                    {
                        matched = true;
                    }
                }
                if (matched == false)
                {
                    firstError = i;
                    break;
                }
                
            }
            
            // Without a mismatch, name1 is returned whole, even when name2 is longer. For example,
            // "AB12" and "AB3" give "AB".
            if (firstError == -1) resultStr1 = name1;else resultStr1 = name1.Remove(firstError);
            return resultStr1;
        }
        /// <summary>
        /// 匹配同一位置相同的字符
        /// </summary>
        /// <param name="names"></param>
        /// <returns></returns>
        public static string GetFirstResemblance(this List<string> names)
        {
            string rightName = names[0].ToString();
            for (int i = 0, L = names.Count; i < L; i++)
            {
                rightName = rightName.GetFirstResemblance(names[i]);
            }
            return rightName;
        }
        /// <summary>
        /// 通过层名获取层号
        /// </summary>
        /// <param name="st"></param>
        /// <returns></returns>
        public static int GetNumber(this string st)
        {
            if (st.IsNumber())
            {
                // Every digit run is joined, so "F1-2" becomes 12, not 1. A digit outside 0-9
                // passes IsNumber but is removed here; text left empty, or too many digits for an
                // int, gives -1 as for no digit.
                string floor = System.Text.RegularExpressions.Regex.Replace(st, "[^0-9]+", "");

                if (!int.TryParse(floor, out int number))
                    return -1;
                return number;
            }
            else
                return -1;
        }
        /// <summary>
        /// 替换CAD图层里的特殊字符
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string ReplaceSpecialChars(this string name)
        {
            // Each listed character is removed, not replaced, so distinct names can end up the
            // same.
            return name.Replace("\\", "").Replace("/", "").Replace("<", "").Replace(">", "").Replace("?", "").Replace("\"", "").Replace(":", "").Replace("*", "").Replace("|", "").Replace(",","").Replace("=","").Replace("`","");
        }

        /// <summary>
        /// 将代码的点转换为CAD的
        /// </summary>
        /// <param name="coordinate"></param>
        /// <returns></returns>
        public static Autodesk.AutoCAD.Geometry.Point3d CovertXYZ(this string coordinate)
        {
            // This expects three comma-separated numbers, with optional parentheses, such as
            // "(1,2,3)". It throws when there are fewer parts or a number is unparsable. Parsing
            // follows the current culture.
            string result1 = coordinate.Replace("(", "");
            string result2 = result1.Replace(")", "");
            string[] result = result2.Split(',');
            return new Autodesk.AutoCAD.Geometry.Point3d(double.Parse(result[0]), double.Parse(result[1]), double.Parse(result[2]));
        }
        /// <summary>
        /// 判断字符串中是否含数字
        /// </summary>
        /// <param name="str">需要验证的字符串</param>
        /// <returns>true表示含有数字,false表示不含数字</returns>
        public static bool IsNumber(this string str)
        {
            //判断是否含有数字
            for (int i = 0; i < str.Length; i++)
            {
                // Char.IsNumber also accepts non-ASCII digits and numeric symbols, not only 0-9.
                if (Char.IsNumber(str, i))    //判断是否是数字
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 精度小数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="precision"></param>
        /// <param name="exactness"></param>
        /// <returns></returns>
        public static bool IsEquals(this double a, double b, int precision = 5, double exactness = 0)
        {
            //小数
            a = Math.Round(a, precision);
            b = Math.Round(b, precision);

            bool isEqual;

            //计算 a 与 b 之间的差值
            double exactaAbs = Math.Abs(a - b);

            // With the default exactness of 0, this is equality after rounding both values to the
            // given number of places.
            if (exactaAbs <= exactness)
            {
                isEqual = true;
            }
            else
            {
                isEqual = false;
            }
            return isEqual;
        }

    }
}
