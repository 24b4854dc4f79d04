/*
 * Puts DoseAtual into the hydraulic controller's command, then executes the change-command and the
 * status command with null, which toggles status, so the flip uses the new dose.
 */
using Solribex.Maquina.Controladores.Mensagens.Fertil;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public partial class ModeloApresentacaoNavegacaoHidraulico
{
    private void TaskAlterarStatus()
    {
        ((ComandoFertil)ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAtual).DoseProduto1 = DoseAtual();
        ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlterarComando.Execute(null);
        ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlterarStatus.Execute(null);
    }
}
