/*
 * A SimpleShopItemEntry that only overrides openItemAnimKey to return 1.
 */
using UnityEngine;

namespace Valteren.UI.View
{
    public class PremiumShopItemEntry : SimpleShopItemEntry
    {
        override protected int openItemAnimKey
        {
            get
            {
                return 1;
            }
        }
    }
}
