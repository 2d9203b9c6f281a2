/*
 * Appends each entity in the list to the block table record and returns the new ObjectIds in the
 * same order as the input list.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// <para>BlockTableRecord 类扩展方法</para>
    /// </summary>
    public static class JtCADBlockTableRecord
    {
        /// <summary>
        /// 批量向块表记录添加实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="blockTableRecord"></param>
        /// <param name="entitys">实体集合</param>
        /// <returns>实体ObjectId集合</returns>
        public static List<ObjectId> AppendEntitys<T>(this BlockTableRecord blockTableRecord, List<T> entitys) where T : Entity
        {
            List<ObjectId> list = new List<ObjectId>();
            for (int i = 0; i < entitys.Count; i++)
            {
                // AppendEntity needs the record opened for write, and the entities are not added
                // to any transaction here, so the caller has to do that.
                list.Add(blockTableRecord.AppendEntity(entitys[i]));
            }
            return list;
        }
    }
}
