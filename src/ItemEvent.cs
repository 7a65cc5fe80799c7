/*
 * Event arguments that carry the ButtonItem which raised an item event.
 */
using System;

namespace zalsafen {
    public class ItemEvent : EventArgs {
        public ButtonItem BindItem {
            get;
            set;
        }
        public ItemEvent(ButtonItem item) {
            BindItem = item;
        }
    }
}
