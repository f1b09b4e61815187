namespace Wshelper.Caching
{
    /// <summary>
    /// 缓存工厂：Application_Start 里设置当前实现
    /// </summary>
    public abstract class CacheFactory
    {
        public static CacheFactory Current { get; private set; }

        public static void SetCurrent(CacheFactory factory)
        {
            Current = factory;
        }
    }

    /// <summary>
    /// 进程内缓存
    /// </summary>
    public class MemoryCacheFactory : CacheFactory
    {
    }
}
