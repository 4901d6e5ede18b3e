using System;

namespace PokemonPartyCaptureSv
{
    class DecisionItem
    {
        public string Item { get; set; }
        public string SearchText1 { get; set; }
        public string SearchText2 { get; set; }

        public bool IsPositionChange { get; set; }
        public ActionEnum Action { get; set; }

        /// <summary>
        /// Leaves null texts, false and the enum's zero value until setters run.
        /// </summary>
        public DecisionItem()
        {

        }

        /// <summary>
        /// subText1 and subText2 fill SearchText1 and SearchText2; nothing is checked, so nulls are
        /// stored unchanged.
        /// </summary>
        public DecisionItem(string item, string subText1, string subText2, bool isPositionChange, ActionEnum action)
        {
            Item = item;
            SearchText1 = subText1;
            SearchText2 = subText2;
            IsPositionChange = isPositionChange;
            Action = action;
        }
    }
}
