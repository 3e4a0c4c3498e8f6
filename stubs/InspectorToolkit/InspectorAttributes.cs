// Stand-in for the InspectorToolkit editor package: the attributes and enums that GameData and
// GameData<TGameCode> use, with nothing behind them, since there is no inspector here.
using System;

namespace InspectorToolkit
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FoldoutAttribute : Attribute
    {
        public FoldoutAttribute(string name)
        {
        }
    }

    public enum PlayModeVisibility
    {
        Always
    }

    public enum ButtonMethodDrawOrder
    {
        BeforeInspectorGUI
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonMethodAttribute : Attribute
    {
        public ButtonMethodAttribute(PlayModeVisibility visibility, ButtonMethodDrawOrder drawOrder)
        {
        }
    }
}
