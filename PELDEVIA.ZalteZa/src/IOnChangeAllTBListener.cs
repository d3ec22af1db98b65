/*
 * Callback contract for trade box changes, giving the item name and the kind of change.
 */
using System;
using Model;

namespace PELDEVIA.ZalteZa
{
    public interface IOnChangeAllTBListener
    {
        void OnTradeBoxChange(TradeBox box, String itemName, LSAction action);
    }
}
