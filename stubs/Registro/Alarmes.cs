// Stand-in for the terminal registry's alarm records and the Fertil sensor and indicator data it keeps per job.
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

    public sealed record IdentidadeApontamentoAlarme(IdentidadeAlarme IdentidadeAlarme, CoarseSolribexEpochDateTime DataHora);

    public sealed record ApontamentoAlarme(IdentidadeApontamentoAlarme Identidade);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados
{
    using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;

    public sealed record ApontamentoAlarmeResumido(IdentidadeApontamentoAlarme Identidade, int Quantidade);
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
    using Solribex.Mathematics.Model.Dimensions.Time;

    public sealed class IndicadoresFertil
    {
        public float? QuantidadeProduto1 { get; set; }
        public float? QuantidadeProduto2 { get; set; }
        public float? QuantidadeProduto3 { get; set; }
        public float? Rendimento { get; set; }
        public Second? TempoProdutivo { get; set; }
        public Second? TempoImprodutivo { get; set; }
        public Second? TempoEmTranslado { get; set; }
    }
}
