/*
 * Record of one battle turn's number and its turn actions; the constructor starts the list empty
 * rather than null.
 */
using System.Collections.Generic;
using Decked.Lib.GameObjects;

namespace Decked.Lib.Core.CardplayedHandler;
public class BattleTurns {
    public int BattleTurnNumber { get; set; }
    public List<TurnAction> TurnActions { get; set; }

    public BattleTurns() {
        TurnActions = new List<TurnAction>();
    }
}
