// Stand-in for namespaces the game imports but uses nothing from (DOTween, TigerForge, NaughtyAttributes, BEANS, Stores,
// Com.Talviza.Utils, the Rapid Sheet Data runtime's inner namespace): a namespace needs a type to exist.
namespace DG.Tweening
{
    internal class Empty
    {
    }
}

namespace TigerForge
{
    internal class Empty
    {
    }
}

namespace NaughtyAttributes
{
    internal class Empty
    {
    }
}

namespace BEANS
{
    internal class Empty
    {
    }
}

namespace Stores
{
    internal class Empty
    {
    }
}

namespace Com.Talviza.Utils
{
    internal class Empty
    {
    }
}

namespace Lib.RapidSheetData.Runtime
{
    internal class Empty
    {
    }
}
