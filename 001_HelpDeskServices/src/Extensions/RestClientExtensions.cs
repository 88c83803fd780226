/*
 * Turns RestSharp's callback-based ExecuteAsync into Task-returning calls, with a generic pair and
 * an untyped pair that behave alike. Each call completes a TaskCompletionSource from the response
 * callback, and a cancellation registration aborts the in-flight request and cancels the task.
 * Whichever fires first wins, because every completion uses a TrySet method. The overloads without
 * a token pass CancellationToken.None, which never cancels.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;

namespace HelpDesk.Services.Extensions
{
    public static class RestClientExtensions
    {
        public static Task<IRestResponse<T>> ExecuteTaskAsync<T>(this RestClient client, IRestRequest request)
        {
            return ExecuteTaskAsync<T>(client, request, CancellationToken.None);
        }

        public static Task<IRestResponse<T>> ExecuteTaskAsync<T>(this RestClient client, IRestRequest request, CancellationToken token)
        {
            // A null request throws at once rather than faulting the returned task.
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            var taskCompletionSource = new TaskCompletionSource<IRestResponse<T>>();

            try
            {
                RestRequestAsyncHandle handle = client.ExecuteAsync<T>(request, (response, asyncHandle) =>
                {
                    // If the token was cancelled before the response arrived, the response is
                    // dropped and the task is cancelled.
                    if (token.IsCancellationRequested)
                    {
                        taskCompletionSource.TrySetCanceled();
                    }
                    else
                    {
                        taskCompletionSource.TrySetResult(response);
                    }
                });

                // Register runs this callback synchronously when the token is already cancelled,
                // so a pre-cancelled token aborts the request right away.
                var registration = token.Register(() =>
                {
                    handle.Abort();
                    taskCompletionSource.TrySetCanceled();
                });

                // Releases the registration once the task finishes, so the token no longer refers
                // to the handle afterwards.
                taskCompletionSource.Task.ContinueWith((t) => registration.Dispose(), token);
            }
            catch (Exception ex)
            {
                // Failures while starting the request surface as a faulted task instead of a
                // thrown exception.
                taskCompletionSource.TrySetException(ex);
            }

            return taskCompletionSource.Task;
        }
        
        public static Task<IRestResponse> ExecuteTaskAsync(this RestClient client, IRestRequest request)
        {
            return ExecuteTaskAsync(client, request, CancellationToken.None);
        }

        public static Task<IRestResponse> ExecuteTaskAsync(this RestClient client, IRestRequest request, CancellationToken token)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            var taskCompletionSource = new TaskCompletionSource<IRestResponse>();

            try
            {
                RestRequestAsyncHandle handle = client.ExecuteAsync(request, (response, asyncHandle) =>
                {
                    if (token.IsCancellationRequested)
                    {
                        taskCompletionSource.TrySetCanceled();
                    }
                    else
                    {
                        taskCompletionSource.TrySetResult(response);
                    }
                });

                var registration = token.Register(() =>
                {
                    handle.Abort();
                    taskCompletionSource.TrySetCanceled();
                });

                taskCompletionSource.Task.ContinueWith((t) => registration.Dispose(), token);
            }
            catch (Exception ex)
            {
                taskCompletionSource.TrySetException(ex);
            }

            return taskCompletionSource.Task;
        }
    }
}
