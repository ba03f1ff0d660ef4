/*
 * Central dispatcher for played turn actions: each notified action is recorded in the latest
 * battle turn and passed to every registered activation handler, after which the entity manager
 * checks for a win. Handlers can be fetched by activation type or reset together, and in debug
 * mode the recorded turns can be written out as a JSON file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Decked.Lib.GameObjects;
using Decked.Lib.Misc;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;

namespace Decked.Lib.Core.CardplayedHandler;
public class CardPlayedManager : ITurnSubjectManager {
    private readonly IDecked _game;

    private readonly List<BattleTurns> BattleTurns = new();

    private readonly List<ITurnActionHandler> observers = new();

    public CardPlayedManager(IDecked game) {
        _game = game;
    }

    public void AddObserver(ITurnActionHandler observer) {
        observers.Add(observer);
    }

    public void NotifyObservers(TurnAction turnAction) {
        // The newest action goes first in the list; Last() throws unless CreateBattleTurn has been
        // called at least once before.
        BattleTurns.Last().TurnActions.Insert(0, turnAction);

        foreach(var observer in observers) {
            observer.UpdateSubscriber(turnAction);
        }

        _game.EntityManager.CheckForWin();
    }

    public void RemoveObserver(ITurnActionHandler observer) {
        observers.Remove(observer);
    }

    public void CreateBattleTurn(int number) {
        BattleTurns.Add(new BattleTurns() { BattleTurnNumber = number });
    }

    public void WriteBattleTurns() {
        try {
            if(_game.Debug) { 
                var deckedFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "decked");

                if(!Directory.Exists(deckedFolder)) {
                    Directory.CreateDirectory(deckedFolder);
                }

                // The file name only has minute precision, so two writes within the same minute
                // overwrite each other.
                File.WriteAllText(Path.Combine(deckedFolder, $"decked_battleTurns_{DateTime.UtcNow.ToString("yyyy-MM-dd-HH-mm", CultureInfo.InvariantCulture)}.txt"),
                    JsonConvert.SerializeObject(BattleTurns, new StringEnumConverter()));
            }
        } catch(Exception ex) {
            // I/O and serialization failures are only logged here, never rethrown to the caller.
            Singleton<Logger>.Get().WriteInfo($"We threw an error:  {ex.GetType()} \n {ex.Message} \n {ex.StackTrace}");
        }
    }

    public ITurnActionHandler GetObserver(Enums.ActivationTypes activationType) {
        // Single throws when no handler, or more than one handler, has this activation type.
        return observers.Single(p => p.ActivationType == activationType);
    }

    public void ResetHandlers() {
        observers.ForEach(p => { p.Reset(); });
    }
}
