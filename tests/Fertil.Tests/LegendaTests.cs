/*
 * Checks how the legend strategies split a value range into colour bands. Four colours over 0 to
 * 100 give bands starting at 0, 25, 50 and 75, so 30 falls in yellow. Two colours over 0 to 90 in
 * three bands start at 0, 30 and 60.
 */
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;
using Solribex.Mathematics.Model.Drawing;

namespace Fertil.Tests;

public class LegendaTests
{
    [Fact]
    public void FaixaDeValoresDivididaEmBandasDeCor()
    {
        var cores = new[] { Colors.Red, Colors.Yellow, Colors.Green, Colors.Blue };
        var legenda = new LegendaCustomColorStrategy(cores, 0, 100, 1, true);

        Assert.Equal(Colors.Red, legenda.GetColor(10));
        Assert.Equal(Colors.Yellow, legenda.GetColor(30));
        Assert.Equal(Colors.Green, legenda.GetColor(60));
        Assert.Equal(Colors.Blue, legenda.GetColor(80));
        // GetPaint wraps the band colour with the constructor's width 1 and flag true.
        Assert.Equal(new Paint(1, Colors.Yellow, true), legenda.GetPaint(30));
        Assert.Equal([0f, 25f, 50f, 75f], legenda.Legendas.Select(faixa => faixa.MinValue));
        Assert.Equal([0f, 30f, 60f], new LegendaCustomStrategy(Colors.Red, Colors.Blue, 0, 90, 1, 3, true).Legendas.Select(faixa => faixa.MinValue));

        // A range whose minimum equals its maximum has no width to split, and constructing one
        // throws.
        Assert.Throws<InvalidOperationException>(() => new LegendaCustomColorStrategy(cores, 100, 100, 1, true));
    }
}
