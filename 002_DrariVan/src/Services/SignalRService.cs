/*
 * Keeps one SignalR hub connection to the server's project hub and forwards its "ProjectUpdated"
 * and "ProjectUpdatedBy" messages to the C# events. StartAsync builds the connection, wires its
 * handlers and connects. Automatic reconnect handles dropped connections. If the connection closes
 * with an error, it is rebuilt after 30 seconds. DisposeAsync sets a flag that stops that restart.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Threading.Tasks;
namespace DrariVan.Services
{
	public class SignalRService : IAsyncDisposable
 {
     public event Action<int>? OnProjectUpdated;
     public event Action<int, string>? OnProjectUpdatedBy;
     private HubConnection? _connection;
     private bool _disposed;
     public bool IsConnected => _connection?.State == HubConnectionState.Connected;
     private static string HubUrl => SyrizoApi.Server + "/hubs/project";
     public async Task StartAsync()
     {
         // Returns early unless there is no connection or the existing one is Disconnected, so
         // calls made while connecting or reconnecting don't create a second connection.
         if (_connection != null &&
             _connection.State != HubConnectionState.Disconnected)
             return;
         if (_connection != null)
         {
             // The old Disconnected connection is disposed before it is replaced, so its handlers
             // stop firing.
             await _connection.DisposeAsync();
             _connection = null;
         }
         _connection = new HubConnectionBuilder()
             .WithUrl(HubUrl, options =>
             {
                 options.Transports = Microsoft.AspNetCore.Http.Connections
                     .HttpTransportType.LongPolling;
             })
             .WithAutomaticReconnect(new InfiniteRetryPolicy())
             .Build();
         _connection.On<int>("ProjectUpdated", projectId =>
             OnProjectUpdated?.Invoke(projectId));
         _connection.On<int, string>("ProjectUpdatedBy", (projectId, senderId) =>
             OnProjectUpdatedBy?.Invoke(projectId, senderId ?? ""));
         _connection.Closed += async (error) =>
         {
             // Returns after DisposeAsync or a close without an error. Otherwise it waits 30
             // seconds, and StartAsync then finds the connection Disconnected and rebuilds it.
             if (_disposed || error == null) return;
             Console.WriteLine($"SignalR closed unexpectedly: {error.Message}. Restart in 30s...");
             await Task.Delay(TimeSpan.FromSeconds(30));
             await StartAsync();
         };
         _connection.Reconnected += (connectionId) =>
         {
             Console.WriteLine($"SignalR reconnected: {connectionId}");
             return Task.CompletedTask;
         };
         try
         {
             // A failed connect is only logged and leaves the connection Disconnected, so a later
             // ReconnectIfNeededAsync call tries again.
             await _connection.StartAsync();
             Console.WriteLine("SignalR connected");
         }
         catch (Exception ex)
         {
             Console.WriteLine($"SignalR connect failed: {ex.Message}");
         }
     }
     public async Task ReconnectIfNeededAsync()
     {
         if (!IsConnected)
             await StartAsync();
     }
     public async ValueTask DisposeAsync()
     {
         // The flag is set before disposing so the Closed handler does not start a new connection.
         _disposed = true;
         if (_connection != null)
             await _connection.DisposeAsync();
     }
     private class InfiniteRetryPolicy : IRetryPolicy
     {
         public TimeSpan? NextRetryDelay(RetryContext retryContext)
         {
             // The first retry is immediate, then 2, 5 and 10 seconds, then 30 seconds every time
             // after. For example, PreviousRetryCount 3 gives 10 seconds. Null is never returned,
             // so retrying never ends.
             return retryContext.PreviousRetryCount switch
             {
                 0 => TimeSpan.Zero,
                 1 => TimeSpan.FromSeconds(2),
                 2 => TimeSpan.FromSeconds(5),
                 3 => TimeSpan.FromSeconds(10),
                 _ => TimeSpan.FromSeconds(30)
             };
         }
     }
 }
}
