/*
 * Builds an ascending color legend. The range from `iniData` to `endData` is split into equal
 * bands, and each band's color is linearly interpolated per channel from `iniColor` to `endColor`.
 * Each band is added to both `legendas` and `ranges` with the same bounds.
 */
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;

public partial class LegendaAscendingCustomStrategyFertil
{
    private void CreateDataAscendingColorLegend()
    {
        // A `levels` value below 1 is treated as one band.
        int niveis = System.Math.Max(levels, 1);
        float intervalo = (endData - iniData) / niveis;
        for (int i = 0; i < niveis; i++)
        {
            // The factor runs from 0 to 1, so the first band gets `iniColor` and the last gets
            // `endColor`. With a single band, the color is `iniColor`.
            float fator = niveis == 1 ? 0 : i / (float)(niveis - 1);
            // Each channel is truncated by the cast to int.
            var cor = new Color(
                (int)(iniColor.Alpha + (endColor.Alpha - iniColor.Alpha) * fator),
                (int)(iniColor.Red + (endColor.Red - iniColor.Red) * fator),
                (int)(iniColor.Green + (endColor.Green - iniColor.Green) * fator),
                (int)(iniColor.Blue + (endColor.Blue - iniColor.Blue) * fator));
            float minimo = iniData + intervalo * i;
            // The last band is open-ended. For data from 0 to 100 in 4 levels, the bands are 0–25,
            // 25–50, 50–75 and 75 to `float.MaxValue`.
            float maximo = i == niveis - 1 ? float.MaxValue : minimo + intervalo;
            legendas.Add(new Legenda(cor, minimo, maximo));
            ranges.Add(new ColorRange(cor, new Paint(paintSize, cor, fill), minimo, maximo));
        }
    }
}
