namespace OBNOREX.CADNETCommon.EnumLibrary
{
    /// <summary>
    /// 端点捕获类型
    /// </summary>
    public enum OSModeType
    {
        /// <summary>
        /// Each value is a distinct power of two, so modes can be OR-ed together, e.g. End | Middle
        /// | Center = 7.
        /// </summary>
        None = 0,
        /// <summary>
        /// 端点
        /// </summary>
        End = 1,
        /// <summary>
        /// 中点
        /// </summary>
        Middle = 2,
        /// <summary>
        /// 圆心
        /// </summary>
        Center = 4,
        /// <summary>
        /// 节点
        /// </summary>
        Node = 8,
        /// <summary>
        /// 象限点
        /// </summary>
        Quadrant = 16,
        /// <summary>
        /// 交点
        /// </summary>
        Intersection = 32,
        /// <summary>
        /// 插入点
        /// </summary>
        Insert = 64,
        /// <summary>
        /// 垂足
        /// </summary>
        Pedal = 128,
        /// <summary>
        /// 切点
        /// </summary>
        Tangent = 256,
        /// <summary>
        /// 最近点
        /// </summary>
        Nearest = 512,
        /// <summary>
        /// 可能交点
        /// </summary>
        Quick = 1024,
        /// <summary>
        /// 外部交点
        /// </summary>
        Appearance = 2048,
        /// <summary>
        /// 延伸交点
        /// </summary>
        Extension = 4096,
        /// <summary>
        /// 平行交点
        /// </summary>
        Parallel = 8192
    }
}
