/*
 * Holds three view flags that show or hide the configuration, data and operation option groups of
 * the fixed-rate screen. Each setter raises a change notification only when the value really
 * changes. The model takes no dependencies, and its run start and finish hooks complete at once.
 */
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;


public class ModeloApresentacaoEletricoTaxaFixa: PresentationModelBase<Void, Void>
{
    #region Propriedade

    /// <summary>
    /// Every flag starts false, so all three groups begin hidden until the view sets them.
    /// </summary>
    private bool exibirOcultarOpcoesConfiguracao;
    public bool ExibirOcultarOpcoesConfiguracao
    {
        get => exibirOcultarOpcoesConfiguracao;
        set
        {
            if (exibirOcultarOpcoesConfiguracao == value)
                return;

            exibirOcultarOpcoesConfiguracao = value;
            OnPropertyChanged(nameof(ExibirOcultarOpcoesConfiguracao));
        }
    }

    private bool exibirOcultarOpcoesDados;
    public bool ExibirOcultarOpcoesDados
    {
        get => exibirOcultarOpcoesDados;
        set
        {
            if (exibirOcultarOpcoesDados == value)
                return;

            exibirOcultarOpcoesDados = value;
            OnPropertyChanged(nameof(ExibirOcultarOpcoesDados));
        }
    }

    private bool exibirOcultarOpcoesOperacao;
    public bool ExibirOcultarOpcoesOperacao
    {
        get => exibirOcultarOpcoesOperacao;
        set
        {
            if (exibirOcultarOpcoesOperacao == value)
                return;

            exibirOcultarOpcoesOperacao = value;
            OnPropertyChanged(nameof(ExibirOcultarOpcoesOperacao));
        }
    }
    #endregion

    #region Overrides

    /// <summary>
    /// No work is done when the run finishes or starts.
    /// </summary>
    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }


    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }
    #endregion
}
