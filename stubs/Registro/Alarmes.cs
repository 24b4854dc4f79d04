// Stand-in for the terminal registry's alarm records and the Fertil sensor and indicator data it keeps per job, read back per work session.
using Solribex.Mathematics.Model.TimeDate;

namespace Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados
{
    public sealed record IdentidadeAlarme(string Nome)
    {
        public override string ToString() => Nome;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados
{
    using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
    using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;

    public sealed record IdentidadeApontamentoAlarme(IdentidadeAlarme IdentidadeAlarme, CoarseSolribexEpochDateTime DataHora);

    public sealed record ApontamentoAlarme(IdentidadeApontamentoAlarme Identidade, IdentidadeSessaoDeTrabalho IdentidadeSessaoDeTrabalho)
    {
        public IdentidadeSessaoDeTrabalho IdentidadeSessao => IdentidadeSessaoDeTrabalho;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados
{
    using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
    using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;

    public sealed record ApontamentoAlarmeResumido(IdentidadeApontamentoAlarme Identidade, int Quantidade, IdentidadeSessaoDeTrabalho IdentidadeSessaoDeTrabalho)
    {
        public IdentidadeSessaoDeTrabalho IdentidadeSessao => IdentidadeSessaoDeTrabalho;
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores
{
    using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;

    public static class FabricaIdentidadeSensorFertil
    {
        public static readonly IdentidadeSensor ErroDaDoseUm = new(nameof(ErroDaDoseUm));
    }

    public sealed class SensoresFertil
    {
        public float RpmRealUm { get; set; }
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
    using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
    using Solribex.Mathematics.Model.Dimensions.Time;
    using Solribex.Mathematics.Model.Geometry.DoublePrecision;

    public static class IndicadoresCalc
    {
        public static IndicadoresFertil? IndiciadoresCalcProcess(IdentidadeAplicativo tipoDeMaquina, SessaoDeTrabalho sessaoDeTrabalho,
            IReadOnlyList<Polygon2D> poligonosPercorridos, IReadOnlyList<Polygon2D> poligonosNaoPercorridos, IEnumerable<Point2DIndexable> elementos)
        {
            var indicadores = new IndicadoresFertil(sessaoDeTrabalho.ColecaoValorIndicador.ListaIndicadores);
            indicadores.AreaPecorrida ??= (float)poligonosPercorridos.Sum(poligono => poligono.Area());
            return indicadores;
        }
    }

    public sealed class IndicadoresFertil
    {
        public IndicadoresFertil()
        {
        }

        public IndicadoresFertil(IReadOnlyDictionary<string, float> listaIndicadores)
        {
            foreach (var propriedade in GetType().GetProperties())
                if (listaIndicadores.TryGetValue(propriedade.Name, out var valor))
                    propriedade.SetValue(this, propriedade.PropertyType == typeof(Second?) ? (object)new Second(valor) : valor);
        }

        public IndicadoresFertil Clone() => (IndicadoresFertil)MemberwiseClone();

        public static IndicadoresFertil operator +(IndicadoresFertil a, IndicadoresFertil b) =>
            new(a.ParaLista().Concat(b.ParaLista()).GroupBy(p => p.Key).ToDictionary(g => g.Key, g => g.Sum(p => p.Value)));

        public Dictionary<string, float> ParaLista() => GetType().GetProperties().Select(p => (p.Name, Valor: p.GetValue(this)))
            .Where(p => p.Valor is not null).ToDictionary(p => p.Name, p => p.Valor is Second segundos ? segundos.Value : (float)p.Valor!);

        public float? VelocidadeMinima { get; set; }
        public float? VelocidadeMaxima { get; set; }
        public float? VelocidadeMedia { get; set; }
        public float? QuantidadeProduto1Total { get; set; }
        public float? QuantidadeProduto2Total { get; set; }
        public float? QuantidadeProduto3Total { get; set; }
        public float? MotorOcioso { get; set; }
        public float? AreaTrabalhada { get; set; }
        public float? AreaPecorrida { get; set; }
        public float? DistanciaTrabalhada { get; set; }
        public float? QuantidadeProduto1 { get; set; }
        public float? QuantidadeProduto2 { get; set; }
        public float? QuantidadeProduto3 { get; set; }
        public float? Rendimento { get; set; }
        public Second? TempoProdutivo { get; set; }
        public Second? TempoImprodutivo { get; set; }
        public Second? TempoEmTranslado { get; set; }
    }
}
