// Stand-in for the maker's message bus: commands and queries go to the handler registered for their type, events to their subscribers.
namespace Solribex.Framework.Modelo.Consulta
{
    using Solribex.Framework.Aplicacao.Messaging;

    public sealed record PaginaResultado<T>(T[] Itens)
    {
        public T[] Resultados => Itens;
    }

    public class QueryResult<TValue, TAvisos>(Result<TValue, TAvisos> resultado)
    {
        public TValue ValueOrThrow() => resultado.Value;
    }

    public sealed class ErrorResult<TValue, TAvisos>(TAvisos avisos) : QueryResult<TValue, TAvisos>(avisos)
    {
        public string GetDescription(Bus bus) => avisos?.ToString() ?? string.Empty;
    }
}

namespace Solribex.Framework.Aplicacao.Messaging
{
    using Solribex.Framework.Modelo.Consulta;

    public interface Message<TResult>
    {
    }

    public readonly struct Result<TValue, TAvisos>
    {
        private readonly TValue? value;

        public Result(TValue value, TAvisos avisos)
        {
            this.value = value;
            Avisos = avisos;
            HasValue = true;
        }

        public Result(TAvisos avisos)
        {
            value = default;
            Avisos = avisos;
        }

        public bool HasValue { get; }

        public TAvisos Avisos { get; }

        public TValue Value => HasValue ? value! : throw new InvalidOperationException(Avisos?.ToString());

        public bool TryGetValue(out TValue value, out TAvisos avisos)
        {
            value = this.value!;
            avisos = Avisos;
            return HasValue;
        }

        public static implicit operator Result<TValue, TAvisos>(TAvisos avisos) => new(avisos);
    }

    public static class ResultExtensions
    {
        public static bool TryGetValue<TValue, TAvisos>(this Result<TValue, TAvisos> resultado, out TValue value, out TAvisos? avisos)
            where TAvisos : struct
        {
            var encontrado = resultado.TryGetValue(out value, out TAvisos lidos);
            avisos = lidos;
            return encontrado;
        }
    }

    public interface EventMessageHandler<TEvent>
    {
        Task Handle(TEvent notification, CancellationToken cancellationToken);
    }

    public sealed class TransientEventMessageHandler<TEvent>(Func<TEvent, CancellationToken, Task> handler) : EventMessageHandler<TEvent>
    {
        public Task Handle(TEvent notification, CancellationToken cancellationToken) => handler(notification, cancellationToken);
    }

    public class Bus
    {
        private readonly Dictionary<Type, Func<object, CancellationToken, Task<object?>>> handlers = [];
        private readonly Dictionary<Type, List<Func<object, CancellationToken, Task>>> subscribers = [];

        public IDisposable RegisterHandler<TMessage, TResult>(Func<TMessage, CancellationToken, Task<TResult>> handler)
            where TMessage : Message<TResult>
        {
            lock (handlers)
                handlers[typeof(TMessage)] = async (message, token) => await handler((TMessage)message, token).ConfigureAwait(false);
            return new Disposable(() => { lock (handlers) handlers.Remove(typeof(TMessage)); });
        }

        public IDisposable RegisterGenericHandler(Type definicaoGenerica, Func<object, CancellationToken, Task<object?>> handler)
        {
            lock (handlers)
                handlers[definicaoGenerica] = handler;
            return new Disposable(() => { lock (handlers) handlers.Remove(definicaoGenerica); });
        }

        public IDisposable RegisterHandler<TMessage, TResult>(Func<TMessage, TResult> handler)
            where TMessage : Message<TResult> =>
            RegisterHandler<TMessage, TResult>((message, _) => Task.FromResult(handler(message)));

        public async Task<TResult> Send<TResult>(Message<TResult> message, CancellationToken cancellationToken = default)
        {
            Func<object, CancellationToken, Task<object?>>? handler;
            var tipo = message.GetType();
            lock (handlers)
                if (!handlers.TryGetValue(tipo, out handler) && tipo.IsGenericType)
                    handlers.TryGetValue(tipo.GetGenericTypeDefinition(), out handler);
            if (handler is null)
                throw new InvalidOperationException($"Nenhum handler registrado para {message.GetType().Name}");
            return (TResult)(await handler(message, cancellationToken).ConfigureAwait(false))!;
        }

        public async Task<QueryResult<TValue, TAvisos>> ConsultarAsync<TValue, TAvisos>(Message<Result<TValue, TAvisos>> message,
            CancellationToken cancellationToken = default)
        {
            var resultado = await Send(message, cancellationToken).ConfigureAwait(false);
            return resultado.HasValue ? new QueryResult<TValue, TAvisos>(resultado) : new ErrorResult<TValue, TAvisos>(resultado.Avisos);
        }

        public IDisposable RegisterEventHandler<TEvent>(Func<TEvent, CancellationToken, Task> handler)
        {
            Func<object, CancellationToken, Task> entrada = (notification, token) => handler((TEvent)notification, token);
            lock (subscribers)
            {
                if (!subscribers.TryGetValue(typeof(TEvent), out var lista))
                    subscribers[typeof(TEvent)] = lista = [];
                lista.Add(entrada);
            }
            return new Disposable(() => { lock (subscribers) subscribers[typeof(TEvent)].Remove(entrada); });
        }

        public IDisposable RegisterEventHandler<TEvent>(EventMessageHandler<TEvent> handler) =>
            RegisterEventHandler<TEvent>(handler.Handle);

        public async Task Publish<TEvent>(TEvent notification, CancellationToken cancellationToken = default)
        {
            List<Func<object, CancellationToken, Task>> lista;
            lock (subscribers)
                lista = subscribers.TryGetValue(typeof(TEvent), out var registrados) ? [.. registrados] : [];
            foreach (var subscriber in lista)
                await subscriber(notification!, cancellationToken).ConfigureAwait(false);
        }
    }
}
