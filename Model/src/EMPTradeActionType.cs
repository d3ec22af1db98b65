/*
 * Kinds of trade action: put, call, one-touch, range, and fixed payout or fixed strike variants,
 * with Unknown as zero.
 */
using System;

namespace Model
{
    public enum EMPTradeActionType
    {
        Unknown,
        Put,
        Call,
        OneTouchAbove,
        OneTouchBelow,
        Range,
        FixedPayoutPut,
        FixedPayoutCall,
        FixedStrikePut,
        FixedStrikeCall
    }
}
