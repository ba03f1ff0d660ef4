/*
 * Station features; Station.GetName lists their names under a discovered station's name.
 */
namespace Decked.Lib.Enums
{
    public enum FeatureTypes
    {
        Shop,
        Sensei,
        Midboss,
        Boss,
        Grunt,
        Event,
        
    }
}
