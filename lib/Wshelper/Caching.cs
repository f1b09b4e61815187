/*
 * Holds the process-wide cache factory in a static field; each SetCurrent call replaces the
 * previous one.
 */
namespace Wshelper.Caching
{
    /// <summary>
    /// 缓存工厂：Application_Start 里设置当前实现
    /// </summary>
    public abstract class CacheFactory
    {
        private static CacheFactory _current;

        public static void SetCurrent(CacheFactory factory)
        {
            _current = factory;
        }
    }

    /// <summary>
    /// 进程内缓存
    /// </summary>
    public class MemoryCacheFactory : CacheFactory
    {
    }
}
