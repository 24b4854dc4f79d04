/*
 * Presentation model for a hydraulic-motor fertilizer dose table. It reads rpm limits, calibration
 * and doses from the controller model's parameters, and theoretical speed from a spreader device
 * record fetched over the bus. From these it builds seven rows giving the minimum and maximum dose
 * at speeds around the theoretical speed. Setting VelocidadeTeorica, RpmMinima or DoseSelecionada
 * rebuilds the rows, while the other setters only raise change notifications. Until GetParameters
 * runs, the table holds the seven default rows added by the constructor.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Solribex;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View.UseCase;
using Dimensions = Solribex.Mathematics.Model.Dimensions;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public partial class ModeloApresentacaoTabelaDeDosesHidraulico : PresentationModelBase<Solribex.Void, Solribex.Void>
{
    /// <summary>
    /// The three labels map by index to Dose1, Dose2 and Dose3 in AtualizarDose, so their order
    /// matters.
    /// </summary>
    public ObservableCollection<string> ListaDose { get; } = [ "Dose 01", "Dose 02", "Dose 03" ];

    /// <summary>
    /// The view binds to this collection, and it is cleared and refilled in place.
    /// </summary>
    public ObservableCollection<TabelaDoseMinimaMaxima> DadosTabelaAtualizada { get; } = [ ];

    private readonly Bus bus;

    private string doseSelecionada;

    private float velocidadeTeorica;

    private float rpmMinima;

    public float Dose
    {
        get;
        // Only raises a notification and does not rebuild the table, so row flags reflect a new
        // Dose only after the next UpdateTabela.
        set
        {
            if (Dose == value)
                return;

            field = value;
            OnPropertyChanged(nameof(Dose));
        }
    }

    public float VelocidadeTeorica
    {
        get => velocidadeTeorica;
        set
        {
            if (velocidadeTeorica == value)
                return;

            velocidadeTeorica = value;
            OnPropertyChanged(nameof(VelocidadeTeorica));

            UpdateTabela( );
        }
    }

    public float PesoDaCalibracao
    {
        get;
        set
        {
            if (PesoDaCalibracao == value)
                return;

            field = value;
            OnPropertyChanged(nameof(PesoDaCalibracao));
        }
    }

    public float RpmMaxima
    {
        get;
        set
        {
            if (RpmMaxima == value)
                return;

            field = value;
            OnPropertyChanged(nameof(RpmMaxima));
        }
    }

    public float Calibracao
    {
        get;
        set
        {
            if (Calibracao == value)
                return;

            field = value;
            OnPropertyChanged(nameof(Calibracao));
        }
    }

    public float RpmMinima
    {
        get => rpmMinima;
        // Runs AtualizarRpmMin before rebuilding, so the rows are computed after that step.
        set
        {
            if (rpmMinima == value)
                return;

            rpmMinima = value;
            OnPropertyChanged(nameof(RpmMinima));

            AtualizarRpmMin( );
            UpdateTabela( );
        }
    }

    public float LarguraDeAplicacao
    {
        get;
        set
        {
            if (LarguraDeAplicacao == value)
                return;

            field = value;
            OnPropertyChanged(nameof(LarguraDeAplicacao));
        }
    }

    public string DoseSelecionada
    {
        get => doseSelecionada;
        // Ordinal comparison, so a label differing only in case counts as a change.
        set
        {
            if (String.Equals(doseSelecionada, value, StringComparison.Ordinal))
                return;

            doseSelecionada = value;
            OnPropertyChanged(nameof(DoseSelecionada));

            AtualizarDose( );
        }
    }

    public ModeloAplicacaoControladorFertilMotorHidraulico
        ModeloAplicacaoControladorFertilMotorHidraulico
    {
        get;
    }

    private Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao.ParametroTipoAplicacaoFertil Parametros => ModeloAplicacaoControladorFertilMotorHidraulico.Parametros;

    /// <summary>
    /// Nothing is loaded if any of the three parameters is null, and the table keeps its current
    /// rows.
    /// </summary>
    public async void GetParameters( )
    {
        if (Parametros.RpmLimiteMaximoP1 is null ||
            Parametros.RpmLimiteMinimoP1 is null ||
            Parametros.CalibracaoProdutoUm is null)
            return;

        // Selecting the first label runs AtualizarDose, which may set Dose and rebuild the table
        // before the device lookup.
        DoseSelecionada = ListaDose[ 0 ];

        Result<DispositivoAplicativo<ParametrosAplicativoSpreader>, Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo.AvisosDispositivoAplicativo> consultaDispAplicativo = await Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos.RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade
                                                                                                                                                                                                                                                                                              .IdentidadeDispositivo,
                                                                                                                                                                                                                                                                                                                       ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade
                                                                                                                                                                                                                                                                                                                                         .IdentidadeDispositivo).WithSync( );

        if (consultaDispAplicativo.TryGetValue(out DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo, out var _))
        {
            // Falls back to 10 km/h, and this setter already rebuilds the rows with whatever rpm,
            // calibration and width are set at this point.
            VelocidadeTeorica = dispositivoAplicativo.Parametros.VelocidadeTeorica ?? 10;
            // Calibration weight is the motor-test revolution count multiplied by the product-one
            // calibration.
            PesoDaCalibracao = dispositivoAplicativo.Parametros.QuantidadeDeGirosNoTesteMotor.Value * Parametros.CalibracaoProdutoUm.Value;
        }

        // Dose is set again from Dose1 or 1 when it is null, replacing any value chosen in
        // AtualizarDose.
        Dose = ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose1 ?? 1;
        // A null or zero limit falls back to 200 rpm, and the minimum falls back to 10 rpm.
        RpmMaxima = Parametros.RpmLimiteMaximoP1 is not (null or 0) ? Parametros.RpmLimiteMaximoP1.Value : 200;
        RpmMinima = Parametros.RpmLimiteMinimoP1 is not (null or 0) ? Parametros.RpmLimiteMinimoP1.Value : 10;
        Calibracao = Parametros.CalibracaoProdutoUm is not (null or 0) ? Parametros.CalibracaoProdutoUm.Value : 1;

        if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador != null)
        {
            // Working width is the sum of all section widths and is only updated when a controller
            // is attached.
            LarguraDeAplicacao = ( Single )ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.Secoes.Sum(x => x.Largura.Value);
        }

        // RpmMaxima, Calibracao and LarguraDeAplicacao do not rebuild on their own, so this final
        // call makes the rows use every loaded value.
        UpdateTabela( );
    }

    protected override Task OnRunFinishing( ) => Task.CompletedTask;

    protected override Task OnRunStarting( Solribex.Void input ) => Task.CompletedTask;

    private void AtualizarDose( )
    {
        // If any dose parameter is null, Dose stays unchanged and the table is not rebuilt.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose1 is null || ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose2 is null || ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose3 is null)
            return;

        if (doseSelecionada == ListaDose[ 0 ])
        {
            // A zero parameter falls back to 10, 15 or 20 depending on the selected slot. A label
            // not in ListaDose leaves Dose unchanged but still rebuilds.
            Dose = ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose1 is not (null or 0) ? ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose1.Value : 10;
        }

        if (doseSelecionada == ListaDose[ 1 ])
        {
            Dose = ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose2 is not (null or 0) ? ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose2.Value : 15;
        }

        if (doseSelecionada == ListaDose[ 2 ])
        {
            Dose = ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose3 is not (null or 0) ? ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose3.Value : 20;
        }

        UpdateTabela( );
    }

    private void UpdateTabela( )
    {
        // Rows are cleared before the identity check, so without an identity the table ends empty
        // rather than showing default rows.
        DadosTabelaAtualizada.Clear( );

        // Rows start 3 km/h below the theoretical speed and step by 1 km/h. For example, a speed
        // of 10 gives rows at 7, 8, 9, 10, 11, 12 and 13.
        var velInicial = new Dimensions.Speed.KilometrePerHour(VelocidadeTeorica - 3);
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Identidade != null)
        {
            for (int i = 0; i < 7; i++)
            {
                DadosTabelaAtualizada.Add(GetTabelaDose(velInicial));
                velInicial = new Dimensions.Speed.KilometrePerHour(velInicial.Value + 1f);
            }
        }
    }

    private TabelaDoseMinimaMaxima GetTabelaDose( Dimensions.Speed.KilometrePerHour velocidadeInicial )
    {
        // The formula needs metres per second, so the km/h row speed is converted first.
        var velFinal = Dimensions.Speed.Conversion.ToMetrePerSecond(velocidadeInicial);

        // Dose equals rpm × calibration × 10000 / (speed m/s × width × 60). For example, 200 rpm,
        // calibration 1, 10 km/h (2.78 m/s) and 12 m width give 2,000,000 / 2000 = 1000. With 10
        // rpm the same inputs give 50.
        var maximo = RpmMaxima * Calibracao * 10000f / ( velFinal.Value * ( Single )LarguraDeAplicacao * 60f );
        var minimo = RpmMinima * Calibracao * 10000f / ( velFinal.Value * ( Single )LarguraDeAplicacao * 60f );
        // With positive rpm and calibration, a row at 0 km/h or a zero width makes both float
        // divisions infinite, so that row is flagged.
        var doseDentroDosLimites = Dose >= minimo && Dose <= maximo;

        // The last argument is true when Dose falls outside the minimum–maximum range. For
        // example, 300 against 50–1000 gives false.
        return new TabelaDoseMinimaMaxima(velocidadeInicial, RpmMaxima, maximo, RpmMinima, minimo, !doseDentroDosLimites);
    }

    private void ZerarTabelaDose( )
    {
        // Appends seven default rows without clearing, so the table has the same row count as a
        // computed one.
        for (int i = 0; i < 7; i++)
        {
            DadosTabelaAtualizada.Add(new TabelaDoseMinimaMaxima( ));
        }
    }

    public ModeloApresentacaoTabelaDeDosesHidraulico( Bus bus, ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico )
    {
        this.bus = bus;
        this.ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        // Fills placeholder rows so the view shows seven rows before GetParameters loads any data.
        ZerarTabelaDose( );
    }
}
