/*
 * Settable data holder for one shop tab: the tab, its group ids and its excluded ids.
 */
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Users {
    public class ShopTabData {
        public ShopTabData(){}
        public ShopTab Tab { get; set; }
        public List<int> Groups { get; set; }
        public int[] ExcludeIds { get; set; }
    }
}
