using NLua;
using NLua.Method;

namespace Decked.Lib.Core;

/// <summary>
/// A Lua function that is called from the game and returns an integer.
/// </summary>
public class LuaValueAccessor : LuaDelegate
{
    private int CallFunction()
    {
        // Passes empty argument and output lists; a result that is not boxed as an int throws on
        // the cast.
        return (int)CallFunction(new object[0], new object[0], new int[0]);
    }
}
