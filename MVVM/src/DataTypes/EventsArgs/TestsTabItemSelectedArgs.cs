using DataTypes.Enums;
using System;

namespace DataTypes.EventsArgs
{
    /// <summary>
    /// The tab of the tests screen to select.
    /// </summary>
    public class TestsTabItemSelectedArgs : EventArgs
    {
        public TESTS_TAB_ITEM_SELECTED TestsTabItemSelected { get; set; }
    }
}
