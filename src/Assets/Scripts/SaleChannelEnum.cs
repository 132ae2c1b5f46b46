/*
 * Sale channels with explicit integers, so each value stays fixed if members are reordered.
 */
namespace Assets.Scripts
{
    public enum SaleChannelEnum
    {
        /// <summary>
        /// Test is 0, the default value of any unset field of this type.
        /// </summary>
        Test = 0,
        NanjingTV = 1,
        iguandan_com = 2,
        PublicBeta = 3,
        /// <summary>
        /// Leading underscores let names that begin with digits be valid identifiers.
        /// </summary>
        _10086_Duohe = 4,
        _10000_Duohe = 5,
        _10010_Store = 6,
        _10086_WCX = 7,
        _91market = 8,
        Anzhuo = 9,
        Market360 = 10,
        QQ = 11,
        Baidu = 12,
        Sina_weibo = 13,
        Anzhi = 14,
        Dangle = 15,
        Wandoujia = 16,
        _3G = 17,
        Appchina = 18,
        Gfan = 19,
        Mumayi = 20,
        Eoe = 21,
        _163market = 22,
        NDuo = 23,
        Opera = 24,
        Coolmart = 25,
        AppStore = 26,
        Liantong = 27,
        Dianxin = 28,
        Wansheng = 29,
        Tecent_Yingyongbao = 30,
        ETouch = 31,
        RuiGame = 32,
    }
}
