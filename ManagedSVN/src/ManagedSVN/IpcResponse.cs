/*
 * Codes for replies over inter-process messaging: success, terminating success, failure, several
 * callbacks, and authentication outcomes.
 */
namespace ManagedSVN
{
    internal enum IpcResponse
    {
        /// <summary>
        /// Members are numbered from zero in declaration order, so inserting or reordering changes
        /// later codes.
        /// </summary>
        ipc_resp_success,
        ipc_resp_success_terminator,
        ipc_resp_failure,
        ipc_resp_status_callback,
        ipc_resp_translate_strings_result,
        ipc_resp_notify_callback,
        ipc_resp_progress_callback,
        ipc_resp_prompt_auth_callback,
        ipc_resp_ssl_trust_callback,
        ipc_resp_auth_success_result,
        ipc_resp_auth_invalid_result,
        ipc_resp_auth_canceled_result
    }
}
