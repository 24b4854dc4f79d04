/*
 * Backs the reservoir settings screen by converting an alarm level between a percentage of tank
 * capacity, kept in the shared fixed-rate controller model, and kilograms shown to the user.
 * AtualizarNivelAlarme reads the controller's Parametros to fill KgNivelAlarme. The save command
 * converts the kilogram value back to a percentage in ParametrosEditavel and then runs the
 * controller's ComandoAlteraParametroFertil. The back command removes this model from the
 * navigation stack. Reading and writing use two different parameter objects on the controller.
 */
using System;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Mathematics.Model.Dimensions;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

public class ModeloApresentacaoConfiguracaoDoReservatorioEletricoTaxaFixa: PresentationModelBase<Void, Void>
{
    #region Construtores

    private readonly Bus bus;

    public ModeloApresentacaoConfiguracaoDoReservatorioEletricoTaxaFixa(Bus bus, NavigationController navigationController, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
    {
        this.bus = bus;
        this.NavigationController = navigationController;
        this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;

        // Both commands are built once here, and each is wrapped in a SynchronizedCommand around
        // its private handler.
        ComandoVoltar = new SynchronizedCommand(FuncaoVoltar);
        ComandoSalvar = new SynchronizedCommand(FuncaoSalvar);
    }
    #endregion

    #region Comandos

    private ICommand comandoVoltar;
    public ICommand ComandoVoltar
    {
        get => comandoVoltar;
        set
        {
            if (Equals(comandoVoltar, value))
                return;

            comandoVoltar = value;
            OnPropertyChanged(nameof(ComandoVoltar));
        }
    }

    private ICommand comandoSalvar;
    public ICommand ComandoSalvar
    {
        get => comandoSalvar;
        set
        {
            if (Equals(comandoSalvar, value))
                return;

            comandoSalvar = value;
            OnPropertyChanged(nameof(ComandoSalvar));
        }
    }
    #endregion

    #region Propriedade

    public NavigationController NavigationController { get; }
    public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }


    private Single kgNivelAlarme;
    /// <summary>
    /// Alarm level in kilograms. AtualizarNivelAlarme fills it from the percentage, and
    /// FuncaoSalvar turns it back into a percentage. The setter raises a change notification only
    /// when the value differs.
    /// </summary>
    public Single KgNivelAlarme
    {
        get => kgNivelAlarme;
        set
        {
            if (kgNivelAlarme == value)
                return;

            kgNivelAlarme = value;
            OnPropertyChanged(nameof(KgNivelAlarme));
        }
    }
    #endregion

    #region Public Functions

    /// <summary>
    /// Leaves KgNivelAlarme unchanged when the parameters are null or when either the capacity or
    /// the alarm percentage has no value. For example, a capacity of 2000 and a level of 25 give
    /// 2000 * 25 / 100 = 500 kg.
    /// </summary>
    public void AtualizarNivelAlarme()
    {
        ParametroTipoAplicacaoFertil? parametrosTipoAplicacao = ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Parametros;
        if (parametrosTipoAplicacao == null ||
           parametrosTipoAplicacao.CapacidadeDoTanqueP1.HasValue == false ||
           parametrosTipoAplicacao.NivelDoAlarme.HasValue == false)
        {
            return;
        }

        KgNivelAlarme = ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Parametros.CapacidadeDoTanqueP1.Value * ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Parametros.NivelDoAlarme.Value / 100;
    }

    #endregion

    #region Propriedade herdada

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }


    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }
    #endregion

    #region Private Functions

    private async Task FuncaoVoltar()
    {
        // Pops this presentation model off the navigation stack, which returns to the previous
        // screen.
        await NavigationController.PopAsync(this).WithSync();
    }

    private void FuncaoSalvar()
    {
        // Without a capacity the stored percentage is kept as it was, but the change command below
        // still runs.
        if (ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ParametrosEditavel.CapacidadeDoTanqueP1.HasValue)
        {
            // This is the inverse of AtualizarNivelAlarme. For example, 500 kg in a 2000 kg tank
            // gives (500 / 2000) * 100 = 25.
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ParametrosEditavel.NivelDoAlarme = (KgNivelAlarme / ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ParametrosEditavel.CapacidadeDoTanqueP1.Value) * 100;
        }
        ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoAlteraParametroFertil.Execute(null);
    }
    #endregion
}
