/*
 * Handler signature for a save that takes raw integer options, an item id and punkDocdataExisting
 * as an object.
 */
namespace PriveLix.VS.Interface
{
    public delegate void SaveItemEventHandler( int saveôp, int pfSilent, int itemid, object punkDocdataExisting );
}
