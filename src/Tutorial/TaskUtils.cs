/*
 * Stores each tutorial task's completion under a key made of the prefix and the task's enum
 * number, set to 1 once the task is done. The current task is derived as the first one not yet
 * done.
 */
using System;
using System.Linq;
using Branovia.BitcoinDealer.Library.Common;

namespace Branovia.BitcoinDealer.App.Tutorial
{
    public static class TaskUtils
    {
        private const string CompletedKeyPrefix = "TaskUtils_completed_";

        public static bool IsTaskCompleted(Task task)
        {
            return StaticContainer.DataHelper.GetLong(CompletedKeyPrefix + (int) task) > 0;
        }

        public static void SetTaskCompleted(Task task)
        {
            StaticContainer.DataHelper.SetLong(CompletedKeyPrefix + (int) task, 1);
        }

        /// <summary>
        /// The first task, in enum order, that is not completed; Finish when all are.
        /// </summary>
        public static Task GetCurrentTask()
        {
            // With BuyFarm and ApplyFarm done, this gives ChangeCurrency; the Finish default is
            // used only when all four tasks are done.
            return Enum.GetValues(typeof(Task)).Cast<Task>()
                       .Where(task => !IsTaskCompleted(task))
                       .DefaultIfEmpty(Task.Finish)
                       .First();
        }
    }
}
