using System;
using FluentAssertions;
using FluentAssertions.AssertMultiple;

namespace AssertMultipleExample
{
    public static class Program
    {
        /// <summary>
        /// Runs two failing checks in one AssertMultiple.Multiple and prints the one exception,
        /// which names both failures.
        /// </summary>
        public static void Main()
        {
            try
            {
                AssertMultiple.Multiple(() =>
                {
                    (2 + 2).Should().Be(5);
                    "backend".Should().StartWith("front");
                });
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }
    }
}
