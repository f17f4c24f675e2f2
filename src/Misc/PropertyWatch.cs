/*
 * Polls a value on each Check call and invokes the callback on the first check and whenever the
 * value later changes; the non-generic base lets watches of different types be kept and checked
 * together.
 */
using System;

namespace GameCore.Misc
{
    
    public abstract class PropertyWatch
    {
        public abstract void Check();
    }

    public class PropertyWatch<T> : PropertyWatch
    {
        private bool evaluatedOnce;
        private readonly Func<T> evaluator;
        private T lastValue;
        private readonly Action<T> callback;

        public PropertyWatch(Func<T> evaluator, Action<T> callback)
        {
            this.evaluator = evaluator;
            this.callback = callback;
        }

        public override void Check()
        {
            var value = evaluator();
            // A value that turns null after the first check never triggers the callback.
            if (!evaluatedOnce || (value != null && !value.Equals(lastValue)))
            {
                evaluatedOnce = true;
                lastValue = value;
                callback(value);
            }
        }
    }
}
