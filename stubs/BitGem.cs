// Stand-in for the BitGem UI package: a small stand-in, not the real thing. The game only imports the
// namespace, so it holds nothing but a placeholder type (a namespace with no type does not reach the
// game's assembly).
namespace BitGem.UI
{
    internal static class Placeholder
    {
    }
}
