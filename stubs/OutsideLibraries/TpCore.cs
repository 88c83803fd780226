// Stand-in for the tracker maker's Tp.Core library: only Maybe.Try and GetOrDefault, which
// TpFileClient calls.
using System;

namespace Tp.Core
{
    public static class Maybe
    {
        public static Maybe<T> Try<T>(Func<T> func)
        {
            try
            {
                return new Maybe<T>(func());
            }
            catch
            {
                return default(Maybe<T>);
            }
        }
    }

    public struct Maybe<T>
    {
        private readonly T _value;
        private readonly bool _hasValue;

        public Maybe(T value)
        {
            _value = value;
            _hasValue = true;
        }

        public T GetOrDefault(T defaultValue)
        {
            return _hasValue ? _value : defaultValue;
        }
    }
}
