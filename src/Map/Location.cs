namespace Branovia.BitcoinDealer.App.Map
{
    /// <summary>
    /// GuyRoom and Highway are second names of Home and Storage, so values saved under one name
    /// are read under the other.
    /// </summary>
    public enum Location
    {
        Home = 0,
        Comp,
        Storage,
        StorageComp,
        GuyRoom = Home,
        Highway = Storage,
    }
}
