using DynamicMusic.Utils;
using System;
using System.Collections.Generic;

namespace DynamicMusic.Managers
{
    /// <summary>
    /// Owns the queued callbacks and runs each one once its Execute_Timer has come.
    /// </summary>
    public class CallBackManager : GameManagers<CallBackManager>
    {
        /// <summary>
        /// Static, so callbacks can be created and queued before this manager is set up.
        /// </summary>
        public static List<CallBackUtils.BaseCallBack> CallBacks = new List<CallBackUtils.BaseCallBack>();

        public static CallBackUtils.CallBack<T> CreateCallBack<T>(Action<T> action)
        {
            return new CallBackUtils.CallBack<T>() { Action = action };
        }

        protected override void Update()
        {
            // Runs a copy, because each callback removes itself from the list when it executes.
            foreach (CallBackUtils.BaseCallBack callBack in CallBacks.ToArray())
            {
                if (callBack.Execute_Timer <= Clock.Time)
                {
                    callBack.Execute();
                }
            }
        }
    }
}
