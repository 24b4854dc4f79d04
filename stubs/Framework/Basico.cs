// Stand-in for the maker's Solribex base library: Void, task sync helpers, disposables and threading.
using System.Runtime.CompilerServices;

namespace Solribex
{
    public sealed class Void
    {
        public static readonly Void Value = new();

        private Void()
        {
        }
    }

    public static class TaskExtensions
    {
        public static ConfiguredTaskAwaitable WithSync(this Task task) => task.ConfigureAwait(true);

        public static ConfiguredTaskAwaitable<T> WithSync<T>(this Task<T> task) => task.ConfigureAwait(true);

        public static ConfiguredTaskAwaitable NoSync(this Task task) => task.ConfigureAwait(false);

        public static ConfiguredTaskAwaitable<T> NoSync<T>(this Task<T> task) => task.ConfigureAwait(false);
    }

    public sealed class DisposableContainer : IDisposable
    {
        private readonly List<IDisposable> itens = [];

        public void Add(IDisposable item) => itens.Add(item);

        public void Dispose()
        {
            foreach (var item in itens)
                item.Dispose();
            itens.Clear();
        }
    }

    public sealed class Disposable(Action acao) : IDisposable
    {
        private Action? acao = acao;

        public void Dispose() => Interlocked.Exchange(ref acao, null)?.Invoke();
    }
}

namespace Solribex.Framework.Infraestrutura
{
    public static class EnumerableExtensions
    {
        public static bool TryGetFirst<T>(this IEnumerable<T> itens, out T primeiro)
        {
            foreach (var item in itens)
            {
                primeiro = item;
                return true;
            }
            primeiro = default!;
            return false;
        }
    }
}

namespace Solribex.Threading
{
    public static class SynchronizationContextExtensions
    {
        public static SwitchToAwaitable SwitchTo(this SynchronizationContext context) => new(context);
    }

    public static class ContextSwitcher
    {
        public static SwitchToAwaitable SwitchTo(SynchronizationContext context) => new(context);
    }

    public readonly struct SwitchToAwaitable(SynchronizationContext context) : INotifyCompletion
    {
        public SwitchToAwaitable GetAwaiter() => this;

        public bool IsCompleted => SynchronizationContext.Current == context;

        public void OnCompleted(Action continuation) => context.Post(_ => continuation(), null);

        public void GetResult()
        {
        }
    }

    public sealed class SingleThreadSynchronizationContext : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback Callback, object? State)> fila = new();

        public override void Post(SendOrPostCallback d, object? state)
        {
            lock (fila)
            {
                fila.Enqueue((d, state));
                Monitor.PulseAll(fila);
            }
        }

        public override void Send(SendOrPostCallback d, object? state)
        {
            if (Current == this)
            {
                d(state);
                return;
            }
            using var feito = new ManualResetEventSlim();
            Post(_ =>
            {
                try
                {
                    d(state);
                }
                finally
                {
                    feito.Set();
                }
            }, null);
            feito.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        public bool Pump(TimeSpan espera)
        {
            (SendOrPostCallback Callback, object? State) item;
            lock (fila)
            {
                if (fila.Count == 0 && !Monitor.Wait(fila, espera))
                    return false;
                item = fila.Dequeue();
            }
            var anterior = Current;
            SetSynchronizationContext(this);
            try
            {
                item.Callback(item.State);
            }
            finally
            {
                SetSynchronizationContext(anterior);
            }
            return true;
        }

        public void Run(Task task, TimeSpan? limite = null)
        {
            var fim = DateTime.UtcNow + (limite ?? TimeSpan.FromMinutes(1));
            while (!task.IsCompleted && DateTime.UtcNow < fim)
                Pump(TimeSpan.FromMilliseconds(20));
        }

        public T Run<T>(Func<Task<T>> acao, TimeSpan? limite = null)
        {
            Task<T>? task = null;
            Post(_ => task = acao(), null);
            Pump(TimeSpan.Zero);
            Run(task!, limite);
            return task!.GetAwaiter().GetResult();
        }

        public void Settle(TimeSpan ocioso)
        {
            while (Pump(ocioso))
            {
            }
        }
    }
}
