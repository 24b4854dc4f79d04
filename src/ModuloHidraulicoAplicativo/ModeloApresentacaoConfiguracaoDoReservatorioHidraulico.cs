/*
 * Converts an alarm level between a percentage of tank capacity, kept in the controller model's
 * parameters, and an absolute amount held in KgNivelAlarme. AtualizarNivelAlarme fills
 * KgNivelAlarme from the current parameters. The save command writes the percentage back into the
 * editable parameters and then runs the controller's parameter-change command.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Solribex;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public class ModeloApresentacaoConfiguracaoDoReservatorioHidraulico : PresentationModelBase<Void, Void>
{
    private readonly Bus bus;

    private ICommand comandoSalvar;
    
    public ModeloApresentacaoConfiguracaoDoReservatorioHidraulico(Bus bus, SynchronizationContext synchronizationContext, ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico)
    {
        this.bus = bus;
        SynchronizationContext = synchronizationContext;
        this.ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        // Saving runs FuncaoSalvar through a command built with background synchronization
        // behavior.
        ComandoSalvar= new SynchronizedCommand(FuncaoSalvar, SynchronizationBehavior.Background, true);

    }

    public ICommand ComandoSalvar
    {
        get { return comandoSalvar;}
        set
        {
            // Assigning the same command again raises no change notification.
            if (Equals(comandoSalvar, value)) return;
            comandoSalvar = value;
            OnPropertyChanged(nameof(ComandoSalvar));
        }
    }

    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

    public SynchronizationContext SynchronizationContext { get; }
    
    private float kgNivelAlarme;
    
    public float KgNivelAlarme
    {
        get { return kgNivelAlarme; }
        set
        {
            // Exact float comparison: only a different value raises a notification.
            if (kgNivelAlarme == value) return;
            kgNivelAlarme = value;
            OnPropertyChanged(nameof(KgNivelAlarme));
        }
    }
    
    public void AtualizarNivelAlarme()
    {
        var parametros = ModeloAplicacaoControladorFertilMotorHidraulico.Parametros;
        // If the parameters are null or either value is missing, KgNivelAlarme keeps its previous
        // value.
        if(parametros is not {CapacidadeDoTanqueP1: not null,  NivelDoAlarme: not null})
        {
            return;
        }

        // For example, capacity 2000 with alarm level 15 gives 2000 * 15 / 100 = 300.
        KgNivelAlarme = ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.CapacidadeDoTanqueP1.Value *
                        ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.NivelDoAlarme.Value / 100f;
    }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }

    private void FuncaoSalvar()
    {
        // Uses the editable copy's capacity rather than Parametros. Without a capacity the
        // percentage is left unchanged, but the change command below still runs.
        if(ModeloAplicacaoControladorFertilMotorHidraulico.ParametrosEditavel.CapacidadeDoTanqueP1.HasValue)
        {
            // For example, 300 / 2000 * 100 = 15. A capacity of 0 gives an infinite result, or NaN
            // when KgNivelAlarme is also 0.
            ModeloAplicacaoControladorFertilMotorHidraulico.ParametrosEditavel.NivelDoAlarme =
                KgNivelAlarme / ModeloAplicacaoControladorFertilMotorHidraulico.ParametrosEditavel.CapacidadeDoTanqueP1.Value  * 100f;
        }
        ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlteraParametroFertil.Execute(null);
    }
    
}
