/*
 * Turns the productive, in-transit and idle times into percentage strings of their sum, with
 * missing times counting as zero. When the total is zero or less, Porcentagens returns null and
 * GerarPorcentagem keeps the previous texts.
 */
using System.Globalization;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
using Solribex.Mathematics.Model.Dimensions.Time;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;

public partial class ModeloApresentacaoRelatorio
{
    private void GerarPorcentagem()
    {
        if (Porcentagens(Indicadores) is { } porcentagens)
            (TrabalhadoPorcentagem, EmTransladoPorcentagem, ParadoPorcentagem) = porcentagens;
    }

    internal static (string Trabalhado, string EmTranslado, string Parado)? Porcentagens(IndicadoresFertil indicadores)
    {
        var tempoTotal = (indicadores.TempoEmTranslado ?? Second.Zero) + (indicadores.TempoProdutivo ?? Second.Zero) + (indicadores.TempoImprodutivo ?? Second.Zero);
        if (tempoTotal.Value <= 0)
            return null;
        // Trabalhado comes from TempoProdutivo and Parado from TempoImprodutivo.
        return (Porcentagem(indicadores.TempoProdutivo, tempoTotal), Porcentagem(indicadores.TempoEmTranslado, tempoTotal),
            Porcentagem(indicadores.TempoImprodutivo, tempoTotal));
    }

    /// <summary>
    /// Two decimals in invariant culture, so the separator is a dot: 90 s of 120 s gives "75.00%".
    /// </summary>
    private static string Porcentagem(Second? tempo, Second tempoTotal) =>
        ((tempo ?? Second.Zero).Value * 100 / tempoTotal.Value).ToString("F2", CultureInfo.InvariantCulture) + "%";
}
