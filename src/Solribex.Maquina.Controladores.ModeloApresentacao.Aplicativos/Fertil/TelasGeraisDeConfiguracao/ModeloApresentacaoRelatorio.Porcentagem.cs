using System.Globalization;
using Solribex.Mathematics.Model.Dimensions.Time;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;

public partial class ModeloApresentacaoRelatorio
{
    private void GerarPorcentagem()
    {
        var tempoTotal = (Indicadores.TempoEmTranslado ?? Second.Zero) + (Indicadores.TempoProdutivo ?? Second.Zero) + (Indicadores.TempoImprodutivo ?? Second.Zero);
        if (tempoTotal.Value <= 0)
            return;
        TrabalhadoPorcentagem = Porcentagem(Indicadores.TempoProdutivo, tempoTotal);
        EmTransladoPorcentagem = Porcentagem(Indicadores.TempoEmTranslado, tempoTotal);
        ParadoPorcentagem = Porcentagem(Indicadores.TempoImprodutivo, tempoTotal);
    }

    private static string Porcentagem(Second? tempo, Second tempoTotal) =>
        ((tempo ?? Second.Zero).Value * 100 / tempoTotal.Value).ToString("F2", CultureInfo.InvariantCulture) + "%";
}
