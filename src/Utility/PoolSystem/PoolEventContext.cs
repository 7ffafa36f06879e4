namespace Utility.PoolSystem
{
    /// <summary>
    /// What a pool hands to the spawn and despawn hooks: the optional spawn parameter.
    /// </summary>
    public class PoolEventContext
    {
        public object Param { get; }

        public PoolEventContext(object param = null)
        {
            Param = param;
        }

        public bool TryGetParam<T>(out T param)
        {
            if (Param is T t)
            {
                param = t;
                return true;
            }

            param = default;
            return false;
        }
    }
}
