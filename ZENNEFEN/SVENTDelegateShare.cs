using System.Drawing;
using System.Collections.Specialized;

namespace ZENNEFEN
{
    /// <summary>	属于本程序集中被共享的类型之一(shared)
    /// Intra-Coordinator -> InterCoordinator
    /// </summary>
    public delegate void dgCollectParams(string[] names, ref object[] dgs);

    /// <summary>	属于本程序集中被共享的类型之一(shared)
    /// Intra-Coordinator -> Model of IntraCoordinator
    /// </summary>
    public delegate void dgDrawSelf(Graphics graphics);

    /// <summary>最大的不同是多了第一个参数，区别于dgDrawSelf
    /// InterCoordinator -> Model of InterCoordinator
    /// </summary>
    public delegate void dgDrawFew(object o, Graphics graphics);

    /// <summary>	属于本程序集中被共享的类型之一(shared)
    /// Intra-Coordinator -> Model
    /// </summary>
    public delegate object dgGetParam();


    /// <summary>
    /// Parameters are reached two ways: by intra name through GetParam, or by extra name through
    /// the indexer. Queries through getParamsDic take a WhoIsID to say whose parameters to collect.
    /// </summary>
    public interface IGetParams
    {
        string AltWhoIsIDTag { get; }
        string WhoIsIDTag { get; }

        void resetWhoIsID(string WhoIsID);
        ListDictionary getParamsDic(string QueryName, string WhoIsID);
        /// <summary>
        /// Returns whether the name was found; the value comes back through dg.
        /// </summary>
        bool GetParam(string IntraParamName, out object dg);

        object this[string ExtraParamName] { get; set; }
    }
}
