/*
 * Declares ParseResultCommand, taking a NorroNexTransport and a target object and returning an
 * AsyncProcessResult.
 */
namespace ElviRix.Service
{
    public delegate ElviRix.Features.AsyncProcessResult ParseResultCommand(NorroNexTransport Transport, object Target);
}
