using ElviRix.Features;
using ElviRix.Service;
using Xunit;

namespace ElviRix.Tests
{
    public class ErrorHandlerTests
    {
        [Fact]
        public void Every_scheme_maps_to_a_failed_result_with_its_message()
        {
            int[] codes =
            {
                (int)Errors.E_XML_FORMAT_ERROR,
                ErrorCode.TaskNotFound,
                ErrorCodes.OnlyAccessedByAnonymousPlayer,
                ErrorHandler.ErrorCodes.SessionInvalid,
                ErrorResult.ERR_NEED_LOGIN,
                ErrorHandler.AsyncProcessResult_Error_Sender,
                ErrorCode.NorroNexError,
                16777215,
            };
            foreach (int code in codes)
            {
                AsyncProcessResult result = ErrorHandler.MakeErrorResult(code);
                Assert.False(result.ReturnValue);
                Assert.Equal(code, result.ErrorCode);
                Assert.False(string.IsNullOrEmpty(result.ErrorMessage));
            }
            Assert.True(ErrorHandler.IsNetworkError(ErrorCode.NorroNexError));
            Assert.False(ErrorHandler.IsNetworkError(ErrorCode.TaskNotFound));
        }

        [Fact]
        public void An_unknown_code_reads_as_success()
        {
            Assert.True(ErrorHandler.MakeErrorResult(123456).ReturnValue);
        }
    }
}
