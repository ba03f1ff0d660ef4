/*
 * Runs Lua text through one shared NLua state that is built on the first script. Initialize
 * exposes the game manager, the current run's map and several enums as globals, so PlayerData must
 * be loaded first. Script errors are caught and logged, and never passed back to the caller.
 */
using System;
using System.Collections.Generic;
using Decked.Lib.Enums;
using Decked.Lib.Misc;
using Newtonsoft.Json;
using NLua;

namespace Decked.Lib.Core;

public class ScriptManager : Singleton<ScriptManager>
{
    private Lua _lua;

    public void Initialize()
    {
        _lua = new Lua();
        _lua["GameManager"] = GameManager.Get();
        // This holds the Map object present now; a later run with a new map still sees the old one
        // here until Initialize runs again.
        _lua["Map"] = GameManager.Get().PlayerData.CurrentRun.Map;

        AddEnumToLua<TargetTypes>();
        AddEnumToLua<ActivationTypes>();
        AddEnumToLua<EffectTypes>();
        AddEnumToLua<DurationTypes>();
        AddEnumToLua<SubwayLineColors>();
        AddEnumToLua<Modifiers>();
    }

    /// <summary>
    /// Each member becomes a global named from the type name, an underscore and the member name,
    /// and it holds the enum value.
    /// </summary>
    private void AddEnumToLua<T>() where T : Enum
    {
        var claseName = typeof(T).Name;
        foreach (var item in Utility.GetEnumAsList<T>()) _lua[$"{claseName}_{item}"] = item;
    }

    public void RunScript(string script)
    {
        if (_lua == null) Initialize();

        try
        {
            _lua.DoString(script);
        }
        catch (Exception ex)
        {
            Logger.Get().WriteInfo($"Lua threw an error on script \n[{script}]\nand here's the message: \n" +
                                   $"{ex.Message}" + "\n" +
                                   $"*****************************************" +
                                   $"\n{ex.StackTrace}");
        }
    }

    public void AddPropertiesAndRunScript(string script, Dictionary<string, object> itemsToInclude)
    {
        if (_lua == null) Initialize();

        // Globals set here remain in the state after the script runs, so later scripts see them
        // unless they are overwritten.
        foreach (var kp in itemsToInclude)
        {
            _lua[kp.Key] = "nil";
            _lua[kp.Key] = kp.Value;
        }

        try
        {
            var result = _lua.DoString(script);
            Logger.Get().WriteInfo($"Result of {script} is {JsonConvert.SerializeObject(result)}");
        }
        catch (Exception ex)
        {
            Logger.Get().WriteInfo($"Lua threw an error on script \n[{script}]\nand here's the message: \n" +
                                   $"{ex.Message}" + "\n" +
                                   $"*****************************************" +
                                   $"\n{ex.StackTrace}");
        }
    }
}
