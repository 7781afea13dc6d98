/*
 * Deferred callbacks that bind an action to up to six arguments and register themselves in
 * CallBackManager.CallBacks with a due time. A caller sets Action, then calls QueueCallBack with a
 * delay and arguments. The arguments are boxed into a list, and a zero delay runs the action
 * immediately instead of queuing. Each Execute first removes the callback from the shared list,
 * then unboxes its arguments by position and invokes the action. Queuing never adds a second entry
 * for an instance already in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicMusic.Managers;

namespace DynamicMusic.Utils
{
    public static class CallBackUtils
    {
        public abstract class BaseCallBack
        {
            /// <summary>
            /// Arguments stored as objects in call order. The list is replaced whole on each
            /// QueueCallBack, so a requeue uses the newest values.
            /// </summary>
            protected List<object> args = new List<object>();

            /// <summary>
            /// This base version throws; each CallBack subclass overrides it.
            /// </summary>
            public virtual void Execute()
            {
                throw new NotImplementedException("Calling from a non implemented CallBack, this is not allowed!!");
            }

            protected T GetValueFromArguments<T>(int i)
            {
                // ElementAtOrDefault gives null both for an index past the end and for a stored
                // null, so either case returns default(T), such as 0 for int or null for a string.
                if (args.ElementAtOrDefault(i) != null)
                {
                    // The cast unboxes; a stored value of another type throws
                    // InvalidCastException.
                    return (T)args[i];
                }
                return default;
            }

            public void RemoveCallBack()
            {
                CallBackManager.CallBacks.Remove(this);
            }

            /// <summary>
            /// Absolute due time, set to Clock.Time plus the delay; for example, Time 10 with delay
            /// 2.5 gives 12.5.
            /// </summary>
            public float Execute_Timer { get; set; }
            /// <summary>
            /// Reset to false every time the callback is queued with a nonzero delay.
            /// </summary>
            public bool Started { get; set; }

            protected void Queue(float timer)
            {
                // Only a delay of exactly zero runs the action synchronously and skips the list;
                // any other value, negative included, is queued.
                if (timer == 0)
                {
                    Execute();
                    return;
                }

                this.Execute_Timer = Clock.Time + timer;
                this.Started = false;

                // Removing first means that requeuing a pending callback moves it to the end of
                // the list with its new due time instead of adding a second entry.
                if (CallBackManager.CallBacks.Contains(this))
                {
                    CallBackManager.CallBacks.Remove(this);
                }

                CallBackManager.CallBacks.Add(this);
            }

        }

        public abstract class BaseCallBack<T> : BaseCallBack
        {
            public T Action { get; set; }
        }

        public class CallBack : BaseCallBack<Action>
        {
            public override void Execute()
            {
                // Removal comes before the action, so the action may requeue this same callback
                // without that new entry being removed afterwards.
                RemoveCallBack();
                this.Action();
            }

            public void QueueCallBack(float timer)
            {
                // A fresh empty list, so no arguments from an earlier queue are kept.
                args = new List<object>();
                Queue(timer);
            }
        }

        public class CallBack<T1> : BaseCallBack<Action<T1>>
        {
            public override void Execute()
            {
                RemoveCallBack();
                // Arguments come back by position: index 0 is the first argument given to
                // QueueCallBack.
                T1 a = GetValueFromArguments<T1>(0);
                this.Action(a);
            }

            public void QueueCallBack(float timer, T1 a)
            {
                args = new List<object>
                {
                    a
                };
                Queue(timer);
            }
        }
        
        public class CallBack<T1, T2> : BaseCallBack<Action<T1, T2>>
        {
            public override void Execute()
            {
                RemoveCallBack();
                T1 a = GetValueFromArguments<T1>(0);
                T2 b = GetValueFromArguments<T2>(1);
                this.Action(a, b);
            }

            public void QueueCallBack(float timer, T1 a, T2 b)
            {
                args = new List<object>
                {
                    a, b
                };
                Queue(timer);
            }
        }
        
        public class CallBack<T1, T2, T3> : BaseCallBack<Action<T1, T2, T3>>
        {
            public override void Execute()
            {
                RemoveCallBack();
                T1 a = GetValueFromArguments<T1>(0);
                T2 b = GetValueFromArguments<T2>(1);
                T3 c = GetValueFromArguments<T3>(2);
                this.Action(a, b, c);
            }

            public void QueueCallBack(float timer, T1 a, T2 b, T3 c)
            {
                args = new List<object>
                {
                    a, b, c
                };
                Queue(timer);
            }
        }
        
        public class CallBack<T1, T2, T3, T4> : BaseCallBack<Action<T1, T2, T3, T4>>
        {
            public override void Execute()
            {
                RemoveCallBack();
                T1 a = GetValueFromArguments<T1>(0);
                T2 b = GetValueFromArguments<T2>(1);
                T3 c = GetValueFromArguments<T3>(2);
                T4 d = GetValueFromArguments<T4>(3);
                this.Action(a, b, c, d);
            }

            public void QueueCallBack(float timer, T1 a, T2 b, T3 c, T4 d)
            {
                args = new List<object>
                {
                    a, b, c, d
                };
                Queue(timer);
            }
        }

        public class CallBack<T1, T2, T3, T4, T5> : BaseCallBack<Action<T1, T2, T3, T4, T5>>
        {
            public override void Execute()
            {
                RemoveCallBack();
                T1 a = GetValueFromArguments<T1>(0);
                T2 b = GetValueFromArguments<T2>(1);
                T3 c = GetValueFromArguments<T3>(2);
                T4 d = GetValueFromArguments<T4>(3);
                T5 e = GetValueFromArguments<T5>(4);

                this.Action(a, b, c, d, e);
            }

            public void QueueCallBack(float timer, T1 a, T2 b, T3 c, T4 d, T5 e)
            {
                args = new List<object>
                {
                    a, b, c, d, e
                };
                Queue(timer);
            }
        }

         public class CallBack<T1, T2, T3, T4, T5, T6> : BaseCallBack<Action<T1, T2, T3, T4, T5, T6>>
        {
            public override void Execute()
            {
                RemoveCallBack();
                T1 a = GetValueFromArguments<T1>(0);
                T2 b = GetValueFromArguments<T2>(1);
                T3 c = GetValueFromArguments<T3>(2);
                T4 d = GetValueFromArguments<T4>(3);
                T5 e = GetValueFromArguments<T5>(4);
                T6 f = GetValueFromArguments<T6>(5);

                this.Action(a, b, c, d, e, f);
            }

            public void QueueCallBack(float timer, T1 a, T2 b, T3 c, T4 d, T5 e, T6 f)
            {
                args = new List<object>
                {
                    a, b, c, d, e, f
                };
                Queue(timer);
            }
        }
    }
}
