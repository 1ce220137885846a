using System;
using System.Collections.Generic;
using System.Linq;

namespace EasySlots.SlotGame
{
    /// <summary>
    /// The images of a theme: the machine's grid, foreground and pay table, then the reel symbols.
    /// </summary>
    public enum Slot { Grid, Foreground, PayTable, Wild, Ace, King, Queen, Jack, Ten, Nine }

    public enum Themes { None, Farm, Candy, Dinosaur, Fashion, Volume }

    public static class SlotTheme
    {
        /// <summary>
        /// One image set per theme, each image the manifest resource name of its theme's file, such
        /// as "EasySlots.Media.Farm.grid.png".
        /// </summary>
        public static readonly Dictionary<Themes, Dictionary<Slot, string>> Images = new[] { Themes.Farm, Themes.Candy, Themes.Dinosaur, Themes.Fashion }
            .ToDictionary(theme => theme, theme => Enum.GetValues<Slot>().ToDictionary(slot => slot, slot => $"EasySlots.Media.{theme}.{slot.ToString().ToLower()}.png"));

        public static Dictionary<Slot, string> CurrentTheme = Images[Themes.Farm];
    }

    /// <summary>
    /// The pay table panel: it slides down over the machine and its close button slides it back.
    /// </summary>
    class SlotPayTable : SlotAnimatedPanel
    {
        public SlotPayTable() : base()
        {
            ButtonLocation = ButtonPlacement.Bottom;
            MoveDirection = SlideDirection.Down;
        }
    }
}
