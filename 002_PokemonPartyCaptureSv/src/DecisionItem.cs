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
        /// searchText1 and searchText2 fill SearchText1 and SearchText2; nothing is checked, so nulls are
        /// stored unchanged.
        /// </summary>
        public DecisionItem(string item, string searchText1, string searchText2, bool isPositionChange, ActionEnum action)
        {
            Item = item;
            SearchText1 = searchText1;
            SearchText2 = searchText2;
            IsPositionChange = isPositionChange;
            Action = action;
        }
    }
}
