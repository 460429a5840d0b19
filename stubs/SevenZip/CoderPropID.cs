// Stand-in for the LZMA SDK's SevenZip.CoderPropID, which src/SevenZip/Interfaces.cs names in
// ISetCoderProperties. The SDK is not part of this product and nothing here sets a coder
// property, so the enum has no members.
namespace SevenZip
{
    public enum CoderPropID
    {
    }
}
