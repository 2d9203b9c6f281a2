/*
 * Reads the text of the DescriptionAttribute on an enum member, which it finds by reflecting on
 * the field whose name matches the value's ToString result.
 */
using System;
using System.ComponentModel;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using OBNOREX.CADNETCommon.ReconStruct;
using Autodesk.AutoCAD.GraphicsInterface;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADEnum
    {
        /// <summary>
        /// 获取枚举的Description特性
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDescription(this System.Enum value)
        {
            // Only the first matching attribute is used. A member without the attribute gives an
            // empty array, so indexing [0] throws. If no field has that name, GetField returns
            // null.
            var attribute = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), true)[0] as DescriptionAttribute;
            return attribute.Description;

        }

    }
}
