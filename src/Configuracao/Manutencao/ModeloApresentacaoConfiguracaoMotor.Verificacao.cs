/*
 * Shows a warning through messageDialog when QuantidadePulsosPorVolta, Proporcional, Integral,
 * Derivativo and PotenciaInicial are all zero; any one nonzero value skips the warning.
 */
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Manutencao
{
    public partial class ModeloApresentacaoConfiguracaoMotor
    {
        private async Task CheckIfAllConfigurationsAreZero()
        {
            if (QuantidadePulsosPorVolta == 0 && Proporcional == 0 && Integral == 0 && Derivativo == 0 && PotenciaInicial == 0)
            {
                await messageDialog.ShowAsync("Todas as configurações do motor estão zeradas", "Atenção", EventLevel.Warning).WithSync();
            }
        }
    }
}
