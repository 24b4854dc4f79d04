/*
 * Fills the work report's three percentage texts from ModeloApresentacaoRelatorio.Porcentagens,
 * keeping the old texts when there is no time to divide.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;

public partial class ModeloApresentacaoRelatorioTrabalho
{
    private void GerarPorcentagem()
    {
        if (ModeloApresentacaoRelatorio.Porcentagens(Indicadores) is { } porcentagens)
            (TrabalhadoPorcentagem, EmTransladoPorcentagem, ParadoPorcentagem) = porcentagens;
    }
}
