// Stand-in for the terminal registry's device apps: each app's stored default configuration and parameters on a device, and the app configurations it knows.
using System.Globalization;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros
{
    public sealed record Parametro(string Nome, string? Valor);

    public abstract class ParametrosAplicativo
    {
        private readonly Dictionary<string, string?> valores = [];

        public IReadOnlyList<Parametro> ListarParametros() => [.. valores.Select(v => new Parametro(v.Key, v.Value))];

        protected void Carregar(IEnumerable<Parametro> parametros)
        {
            foreach (var parametro in parametros)
                valores[parametro.Nome] = parametro.Valor;
        }

        protected float? LerNumero(string nome) =>
            valores.GetValueOrDefault(nome) is { } valor ? float.Parse(valor, CultureInfo.InvariantCulture) : null;

        protected void EscreverNumero(string nome, float? valor) =>
            valores[nome] = valor?.ToString(CultureInfo.InvariantCulture);

        protected string? LerTexto(string nome) => valores.GetValueOrDefault(nome);

        protected void EscreverTexto(string nome, string? valor) => valores[nome] = valor;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo
{
    public enum AvisosDispositivoAplicativo
    {
        Nenhum = 0,
        AlteradoComSucesso = 0,
        DispositivoAplicativoNaoEncontrado
    }

    public sealed record IdentidadeDispositivoAplicativo(IdentidadeDispositivo IdentidadeDispositivo, IdentidadeAplicativo IdentidadeAplicativo);

    public sealed record ColecaoParametros(IReadOnlyList<Parametro> ListaParametros) : IEnumerable<Parametro>
    {
        public IEnumerator<Parametro> GetEnumerator() => ListaParametros.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed record DispositivoAplicativo(IdentidadeDispositivoAplicativo Identidade, IdentidadeConfiguracaoAplicativo ConfiguracaoPadrao, ColecaoParametros ColecaoParametros);

    public sealed record ObterDispositivoAplicativo(IdentidadeDispositivo Solicitante, IdentidadeDispositivoAplicativo Identidade)
        : Message<Result<DispositivoAplicativo, AvisosDispositivoAplicativo>>;

    public sealed record CadastrarOuAlterarDispositivoAplicativo(IdentidadeDispositivo Solicitante, DispositivoAplicativo DispositivoAplicativo)
        : Message<AvisosDispositivoAplicativo>;
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloFertilizacao.ConfiguracaoAplicativos
{
    public enum IdentidadeConfiguracaoAplicativoFertilizacao
    {
        PluviosidadePorPressao = 1,
        PluviosidadePorRotacaoRoda = 2
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados
{
    public sealed record ConfiguracaoAplicativo(IdentidadeConfiguracaoAplicativo Identidade, string Nome);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos
{
    public enum AvisosConfiguracaoAplicativo
    {
        Nenhum,
        ConfiguracaoAplicativoNaoEncontrada
    }

    public sealed record ObterConfiguracaoAplicativo(IdentidadeDispositivo Solicitante, IdentidadeConfiguracaoAplicativo Identidade)
        : Message<Result<ConfiguracaoAplicativo, AvisosConfiguracaoAplicativo>>;
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo.Eventos
{
    public sealed record DispositivoAplicativoAlterado(IdentidadeDispositivo IdentidadeDispositivo, DispositivoAplicativo DispositivoAplicativo);
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo
{
    public sealed class DispositivoAplicativo<TParametros> where TParametros : ParametrosAplicativo, new()
    {
        public DispositivoAplicativo()
            : this(new IdentidadeDispositivoAplicativo(IdentidadeDispositivo.Nenhum, new IdentidadeAplicativo(0)),
                new IdentidadeConfiguracaoAplicativo(new IdentidadeAplicativo(0), 0), new TParametros())
        {
        }

        public DispositivoAplicativo(IdentidadeDispositivoAplicativo identidade, IdentidadeConfiguracaoAplicativo configuracaoPadrao, TParametros parametros)
        {
            Identidade = identidade;
            ConfiguracaoPadrao = configuracaoPadrao;
            Parametros = parametros;
        }

        public IdentidadeDispositivoAplicativo Identidade { get; }

        public IdentidadeConfiguracaoAplicativo ConfiguracaoPadrao { get; set; }

        public TParametros Parametros { get; set; }
    }
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos
{
    using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;

    public sealed class ParametrosAplicativoSpreader : ParametrosAplicativo
    {
        public static ParametrosAplicativoSpreader Criar(IEnumerable<Parametro> parametros)
        {
            var criado = new ParametrosAplicativoSpreader();
            criado.Carregar(parametros);
            return criado;
        }

        public TipoSensorPosicao? TipoAntena
        {
            get => LerNumero(nameof(TipoAntena)) is { } valor ? (TipoSensorPosicao)(int)valor : null;
            set => EscreverNumero(nameof(TipoAntena), value is null ? null : (int)value);
        }

        public string? Porta { get => LerTexto(nameof(Porta)); set => EscreverTexto(nameof(Porta), value); }

        public uint? Baudrate { get => (uint?)LerNumero(nameof(Baudrate)); set => EscreverNumero(nameof(Baudrate), value); }

        public float? RpmCalibracao { get => LerNumero(nameof(RpmCalibracao)); set => EscreverNumero(nameof(RpmCalibracao), value); }

        public int? QuantidadeDeGirosNoTesteMotor
        {
            get => (int?)LerNumero(nameof(QuantidadeDeGirosNoTesteMotor));
            set => EscreverNumero(nameof(QuantidadeDeGirosNoTesteMotor), value);
        }

        public float? VelocidadeTeorica { get => LerNumero(nameof(VelocidadeTeorica)); set => EscreverNumero(nameof(VelocidadeTeorica), value); }
    }
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos
{
    using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
    using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
    using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
    using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;

    public static class RepositorioDispositivoAplicativoSpreader
    {
        public static async Task<Result<DispositivoAplicativo<ParametrosAplicativoSpreader>, AvisosDispositivoAplicativo>> ObterOuInicializar(
            Bus bus, IdentidadeDispositivo solicitante, IdentidadeDispositivo identidadeDispositivo, CancellationToken cancellationToken = default)
        {
            var identidade = new IdentidadeDispositivoAplicativo(identidadeDispositivo, FabricaIdentidadeAplicativo.Spreader);
            var consulta = await bus.Send(new ObterDispositivoAplicativo(solicitante, identidade), cancellationToken).ConfigureAwait(false);
            if (!consulta.TryGetValue(out var armazenado, out _))
            {
                var padrao = new ParametrosAplicativoSpreader
                {
                    TipoAntena = TipoSensorPosicao.PosicaoControlador,
                    Baudrate = 115200,
                    RpmCalibracao = 300,
                    QuantidadeDeGirosNoTesteMotor = 50,
                    VelocidadeTeorica = 10
                };
                armazenado = new DispositivoAplicativo(identidade, new IdentidadeConfiguracaoAplicativo(FabricaIdentidadeAplicativo.Spreader, 0),
                    new ColecaoParametros(padrao.ListarParametros()));
                var avisos = await bus.Send(new CadastrarOuAlterarDispositivoAplicativo(solicitante, armazenado)).ConfigureAwait(false);
                if (avisos != AvisosDispositivoAplicativo.Nenhum)
                    return avisos;
            }
            return new(new DispositivoAplicativo<ParametrosAplicativoSpreader>(armazenado.Identidade, armazenado.ConfiguracaoPadrao,
                ParametrosAplicativoSpreader.Criar(armazenado.ColecaoParametros.ListaParametros)), AvisosDispositivoAplicativo.Nenhum);
        }

        public static Task<AvisosDispositivoAplicativo> Alterar(Bus bus, IdentidadeDispositivo solicitante, DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo) =>
            bus.Send(new CadastrarOuAlterarDispositivoAplicativo(solicitante, new DispositivoAplicativo(dispositivoAplicativo.Identidade,
                dispositivoAplicativo.ConfiguracaoPadrao, new ColecaoParametros(dispositivoAplicativo.Parametros.ListarParametros()))));
    }
}
