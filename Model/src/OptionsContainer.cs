/*
 * Holds OptionData under integer keys; the constructor starts Items empty, not null.
 */
using System.Collections.Generic;

namespace Model
{
    public class OptionsContainer
    {
        public Dictionary<int, OptionData> Items { get; set; }

        public OptionsContainer()
        {
            Items = new Dictionary<int, OptionData>();
        }
    }
}
