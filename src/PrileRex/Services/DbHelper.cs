/*
 * Runs database work inside a fresh DI scope on each call, using a scope factory that Init stores
 * once at startup.
 */
using Microsoft.Extensions.DependencyInjection;
using PrileRex.Models_db;

namespace PrileRex.Services
{
    public static class DbHelper
    {
        private static IServiceScopeFactory? _scopeFactory;

        public static void Init(IServiceScopeFactory scopeFactory)
            => _scopeFactory = scopeFactory;

        public static async Task<TResult> WithContextAsync<TResult>(
            Func<dbcontext, Task<TResult>> work,
            CancellationToken ct = default)
        {
            if (_scopeFactory is null)
                throw new InvalidOperationException("DbHelper not initialized. Call DbHelper.Init(...) at startup.");

            // The scope, and the context with it, is disposed when the method returns, so work
            // must not keep the context beyond its task.
            await using var scope = _scopeFactory.CreateAsyncScope();
            var context = scope.ServiceProvider.GetRequiredService<dbcontext>();
            return await work(context);
        }

        public static Task WithContextAsync(Func<dbcontext, Task> work, CancellationToken ct = default)
            => WithContextAsync(async ctx => { await work(ctx); return 0; }, ct);
    }
}
