using System;
using System.Windows;
using System.Windows.Controls;

namespace Valrolin.mylife.Client.CommonUI.UiCode
{
    /// <summary>
    /// Text box input masks: any, integer, decimal, or height in feet.
    /// </summary>
    public enum eTextBoxMaskType { Any, Integer, Decimal, HeightInFeet };


}
