/*
 * Event data that carries the menu item a click refers to.
 */
using Fenberia.Data;
using Fenberia.Data.Models.Games.Game;
using System;
namespace ElneRex.Events
{
    public class ButtonClickedEventArg : EventArgs
    {
        public IMenuItem ClickedMenuItem { get; set; }
    }
}
