/*
 * Checks that ErrorHandler.MakeErrorResult turns the code 123456 into a result whose ReturnValue
 * is true.
 */
using ElviRix.Service;
using Xunit;

namespace ElviRix.Tests
{
    public class ErrorHandlerTests
    {
        [Fact]
        public void An_unknown_code_reads_as_success()
        {
            Assert.True(ErrorHandler.MakeErrorResult(123456).ReturnValue);
        }
    }
}
