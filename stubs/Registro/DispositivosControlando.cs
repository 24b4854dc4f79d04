// Stand-in for the terminal registry's controlling devices: each controller type's sections and Fertil parameters on a device.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados
{
    public sealed record IdentidadeDispositivoControlando(IdentidadeDispositivo IdentidadeDispositivo, IdentidadeTipoControlador IdentidadeTipoControlador);

    public sealed record ComponenteTeorico(IdentidadeComponente? IdentidadeComponente);

    public sealed record Secao(Metre Largura, ComponenteTeorico ComponenteTeorico0);
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando
{
    public enum AvisosDispositivoControlando
    {
        Nenhum = 0,
        NenhumDado = 0,
        Ok = 0,
        ParametroEncontrado_DispositivoControlandoAlterado = 0,
        DispositivoControlandoNaoEncontrado
    }

    public sealed record ObterDispositivoControlando(IdentidadeDispositivo Solicitante, IdentidadeDispositivoControlando Identidade)
        : Message<Result<object, AvisosDispositivoControlando>>;

    public sealed record CadastrarOuAlterarDispositivoControlando(IdentidadeDispositivo Solicitante, IdentidadeDispositivoControlando Identidade, object DispositivoControlando)
        : Message<AvisosDispositivoControlando>;

    public sealed record DispositivoControlandoAlterado(IdentidadeDispositivoControlando Identidade, object DispositivoControlando);
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao
{
    public sealed class ParametroTipoAplicacaoFertil
    {
        public float? Dose1 { get; set; }
        public float? Dose2 { get; set; }
        public float? Dose3 { get; set; }
        public float? CalibracaoProdutoUm { get; set; }
        public float? CapacidadeDoTanqueP1 { get; set; }
        public float? CapacidadeDoTanqueP2 { get; set; }
        public float? CapacidadeDoTanqueP3 { get; set; }
        public string? NomeProdutoP1 { get; set; }
        public string? NomeProdutoP2 { get; set; }
        public string? NomeProdutoP3 { get; set; }
        public float? RpmLimiteMinimoP1 { get; set; }
        public float? RpmLimiteMaximoP1 { get; set; }
        public float? NivelDoAlarme { get; set; }
        public float? PorcentagemNivelDoAlarmeP1 { get; set; }
        public float? PorcentagemNivelDoAlarmeP2 { get; set; }
        public float? PorcentagemNivelDoAlarmeP3 { get; set; }
        public float? QuantidadePulsosPorVoltaP1 { get; set; }
        public float? ProporcionalP1 { get; set; }
        public float? IntegralP1 { get; set; }
        public float? DerivativaP1 { get; set; }
        public float? AberturaInicialValvulaP1 { get; set; }
        public bool? DosePlanejada { get; set; }

        public ParametroTipoAplicacaoFertil Clone() => (ParametroTipoAplicacaoFertil)MemberwiseClone();
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador
{
    public enum IdentidadeTipoControladorFertil
    {
        Nenhum,
        Hidraulico,
        Eletrico,
        Posicional
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando
{
    using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;

    public sealed class DispositivoControlando<TParametros> where TParametros : class, new()
    {
        public DispositivoControlando()
            : this(new IdentidadeDispositivoControlando(IdentidadeDispositivo.Nenhum, new IdentidadeTipoControlador()), [], new TParametros())
        {
        }

        public DispositivoControlando(IdentidadeDispositivoControlando identidade, List<Secao> secoes, TParametros parametros)
        {
            Identidade = identidade;
            Secoes = secoes;
            Parametros = parametros;
        }

        public IdentidadeDispositivoControlando Identidade { get; }

        public IdentidadeDispositivo IdentidadeDispositivo => Identidade.IdentidadeDispositivo;

        public List<Secao> Secoes { get; set; }

        public TParametros Parametros { get; set; }
    }

    public static class RepositorioDispositivoControlando
    {
        public static async Task<Result<DispositivoControlando<TParametros>, AvisosDispositivoControlando>> Obter<TParametros>(Bus bus,
            IdentidadeDispositivo solicitante, IdentidadeDispositivoControlando identidade) where TParametros : class, new()
        {
            var consulta = await bus.Send(new ObterDispositivoControlando(solicitante, identidade)).ConfigureAwait(false);
            if (!consulta.TryGetValue(out var armazenado, out var avisos))
                return avisos;
            return armazenado is DispositivoControlando<TParametros> dispositivo
                ? new Result<DispositivoControlando<TParametros>, AvisosDispositivoControlando>(dispositivo, AvisosDispositivoControlando.Nenhum)
                : AvisosDispositivoControlando.DispositivoControlandoNaoEncontrado;
        }

        public static Task<AvisosDispositivoControlando> Alterar<TParametros>(Bus bus, IdentidadeDispositivo solicitante,
            DispositivoControlando<TParametros> dispositivoControlando) where TParametros : class, new() =>
            bus.Send(new CadastrarOuAlterarDispositivoControlando(solicitante, dispositivoControlando.Identidade, dispositivoControlando));
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando
{
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
    using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;

    public static class RepositorioDispositivoControlandoFertil
    {
        public static IdentidadeDispositivoControlando Identidade(IdentidadeDispositivo identidadeDispositivo, IdentidadeTipoControladorFertil tipo) =>
            new(identidadeDispositivo, new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Fertil, (int)tipo));

        public static Task<Result<DispositivoControlando<ParametroTipoAplicacaoFertil>, AvisosDispositivoControlando>> Obter(Bus bus,
            IdentidadeDispositivo solicitante, IdentidadeDispositivo identidadeDispositivo, IdentidadeTipoControladorFertil tipo) =>
            RepositorioDispositivoControlando.Obter<ParametroTipoAplicacaoFertil>(bus, solicitante, Identidade(identidadeDispositivo, tipo));

        public static Task<Result<DispositivoControlando<ParametroTipoAplicacaoFertil>, AvisosDispositivoControlando>> ObterOuInicializar(Bus bus,
            IdentidadeDispositivo solicitante, IdentidadeDispositivo identidadeDispositivo, IdentidadeTipoControladorFertil tipo, params Metre[] larguras) =>
            ObterOuInicializar(bus, solicitante, identidadeDispositivo, tipo, larguras, CancellationToken.None);

        public static async Task<Result<DispositivoControlando<ParametroTipoAplicacaoFertil>, AvisosDispositivoControlando>> ObterOuInicializar(Bus bus,
            IdentidadeDispositivo solicitante, IdentidadeDispositivo identidadeDispositivo, IdentidadeTipoControladorFertil tipo, Metre[] larguras,
            CancellationToken cancellationToken)
        {
            var consulta = await Obter(bus, solicitante, identidadeDispositivo, tipo).ConfigureAwait(false);
            if (consulta.HasValue)
                return consulta;
            var dispositivo = new DispositivoControlando<ParametroTipoAplicacaoFertil>(Identidade(identidadeDispositivo, tipo),
                [.. larguras.Select((largura, i) => new Secao(largura, new ComponenteTeorico(new IdentidadeComponente(i + 1))))],
                new ParametroTipoAplicacaoFertil { Dose1 = 0, Dose2 = 0, Dose3 = 0, RpmLimiteMinimoP1 = 0, RpmLimiteMaximoP1 = 0 });
            var avisos = await Alterar(bus, solicitante, dispositivo).ConfigureAwait(false);
            if (avisos != AvisosDispositivoControlando.Nenhum)
                return avisos;
            return new(dispositivo, avisos);
        }

        public static Task<AvisosDispositivoControlando> Alterar(Bus bus, IdentidadeDispositivo solicitante,
            DispositivoControlando<ParametroTipoAplicacaoFertil> dispositivoControlando) =>
            RepositorioDispositivoControlando.Alterar(bus, solicitante, dispositivoControlando);
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.ComponentesTeorico
{
    public enum LocalControlador
    {
        Principal,
        Fertil,
        AplicativoLocal
    }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando
{
    public enum AvisosDispositivoAplicando
    {
        Nenhum
    }

    public sealed record DispositivoAplicandoFertil(IdentidadeDispositivo IdentidadeDispositivo);

    public sealed record ObterOuCadastrarDispositivoAplicando(IdentidadeDispositivo Solicitante, IdentidadeDispositivo IdentidadeDispositivo)
        : Message<Result<DispositivoAplicandoFertil, AvisosDispositivoAplicando>>;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosAplicando
{
    using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;

    public static class RepositorioDispositivoAplicandoFertil
    {
        public static Task<Result<DispositivoAplicandoFertil, AvisosDispositivoAplicando>> ObterOuInicializar(Bus bus, IdentidadeDispositivo solicitante,
            IdentidadeDispositivo identidadeDispositivo) =>
            bus.Send(new ObterOuCadastrarDispositivoAplicando(solicitante, identidadeDispositivo));
    }
}
