/*
 * Data-only component for a scrolling list of card details: padding, scroll offset, scroll bar
 * rectangle, maximum content height and a delta value.
 */
using System.Collections.Generic;
using Artemis.Interface;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Microsoft.Xna.Framework;

namespace Decked.Lib.Components;

public class CardList : IComponent {
    public string Moniker {
        get { return "CardList"; }
    }

    public List<CardDetail> CardsToDraw { get; set; }
    public int Padding { get; set; }
    public int ScrollAmount { get; set; }
    public UiTypes UiType { get; set; }
    public Rectangle ScrollBarRectangle { get; set; }
    /// <summary>
    /// Only code inside this library can set Delta.
    /// </summary>
    public float Delta { get; internal set; }
    public float CardContentMaxHeight { get; set; }
}
