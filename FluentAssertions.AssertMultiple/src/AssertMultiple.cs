/*
 * Runs a caller's assertions inside one FluentAssertions AssertionScope, so failures are collected
 * and reported together when the scope is disposed.
 */
using FluentAssertions.Execution;
using System;

namespace FluentAssertions.AssertMultiple
{
    public class AssertMultiple
    {
        public static void Multiple(Action act)
        {
            using (new AssertionScope())
            {
                act();
            }
        }

        public static async System.Threading.Tasks.Task MultipleAsync(Func<System.Threading.Tasks.Task> act)
        {
            using (new AssertionScope())
            {
                // Awaiting inside the using block keeps the scope open until the task finishes, so
                // assertions made after an await are still collected.
                await act();
            }
        }
    }
}
