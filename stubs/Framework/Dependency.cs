// Stand-in for the maker's dependency container: builds constructor arguments, keeps singletons and hands out presenter factories.
using System.Reflection;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Infraestrutura.Dependency
{
    public abstract class ContainerBuilder
    {
        public abstract IEnumerable<ContainerRegistration> Registrations { get; }

        public Container Build() => new(Registrations);
    }

    public class ContainerRegistration(Type tipo, bool singleton, object? instancia = null)
    {
        public Type Tipo => tipo;

        public bool Singleton => singleton;

        public object? Instancia => instancia;

        public IReadOnlyList<Type> Abstracoes { get; private init; } = [tipo];

        public ContainerRegistration WithAbstractions()
        {
            var abstracoes = new List<Type> { tipo };
            abstracoes.AddRange(tipo.GetInterfaces());
            for (var baseType = tipo.BaseType; baseType is not null && baseType != typeof(object); baseType = baseType.BaseType)
                abstracoes.Add(baseType);
            return new ContainerRegistration(tipo, singleton, instancia) { Abstracoes = abstracoes };
        }

        public static ContainerRegistration CreateInstance<T>(T instancia) where T : notnull =>
            new ContainerRegistration(instancia.GetType(), true, instancia).WithAbstractions();
    }

    public class ImmutableContainerBuilder : ContainerBuilder
    {
        private readonly List<ContainerRegistration> registrations;

        public ImmutableContainerBuilder(IEnumerable<ContainerRegistration> registrations) => this.registrations = [.. registrations];

        public ImmutableContainerBuilder(IEnumerable<ContainerBuilder> builders) => registrations = [.. builders.SelectMany(b => b.Registrations)];

        public override IEnumerable<ContainerRegistration> Registrations => registrations;

        public static ContainerRegistration CreateSingleton<T>() => new(typeof(T), true);

        public static ContainerRegistration CreateTransient<T>() => new(typeof(T), false);
    }

    public sealed class Container
    {
        private readonly Dictionary<Type, ContainerRegistration> registros = [];
        private readonly Dictionary<Type, object> singletons = [];

        public Container(IEnumerable<ContainerRegistration> registrations)
        {
            foreach (var registro in registrations)
                foreach (var abstracao in registro.Abstracoes)
                    registros[abstracao] = registro;
        }

        public IEnumerable<Type> Tipos => registros.Keys;

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type tipo)
        {
            if (tipo.IsGenericType && tipo.GetGenericTypeDefinition() == typeof(Factory<>))
            {
                var criar = typeof(Container).GetMethod(nameof(Converter), BindingFlags.NonPublic | BindingFlags.Static)!
                    .MakeGenericMethod(tipo.GetGenericArguments()[0]).Invoke(null, [(Func<object>)(() => Resolve(tipo.GetGenericArguments()[0]))])!;
                return Activator.CreateInstance(tipo, criar)!;
            }
            if (tipo.IsGenericType && tipo.GetGenericTypeDefinition() == typeof(PresenterBase<,,>))
            {
                var criarModelo = typeof(Container).GetMethod(nameof(CriarFuncao), BindingFlags.NonPublic | BindingFlags.Instance)!
                    .MakeGenericMethod(tipo.GetGenericArguments()[0]).Invoke(this, null)!;
                return Activator.CreateInstance(tipo, criarModelo)!;
            }
            if (!registros.TryGetValue(tipo, out var registro))
                throw new InvalidOperationException($"Tipo não registrado: {tipo}");
            if (registro.Instancia is not null)
                return registro.Instancia;
            if (!registro.Singleton)
                return Construir(registro.Tipo);
            lock (singletons)
            {
                if (!singletons.TryGetValue(registro.Tipo, out var instancia))
                    singletons[registro.Tipo] = instancia = Construir(registro.Tipo);
                return instancia;
            }
        }

        private object Construir(Type tipo)
        {
            var construtor = tipo.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return construtor.Invoke([.. construtor.GetParameters().Select(p => Resolve(p.ParameterType))]);
        }

        private Func<T> CriarFuncao<T>() => () => (T)Resolve(typeof(T));

        private static Func<T> Converter<T>(Func<object> criar) => () => (T)criar();
    }
}
