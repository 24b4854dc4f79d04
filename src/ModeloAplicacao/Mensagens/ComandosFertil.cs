/*
 * Defines the Fertil messages and plain data holders. The three motor commands share
 * `ComandoMotorFertil`, which fixes the requester and identity and leaves the section and product
 * settable. Each concrete command has a parameterless constructor with neutral defaults, a full
 * constructor, and a shorthand that takes an on/off flag and an integer product.
 * `ServicoComandoFertil` turns these commands into motor requests.
 */
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.ComponentesTeorico;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Mathematics.Model.Dimensions.Mass;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Dimensions.Time;

namespace Solribex.Maquina.Controladores.Mensagens.Fertil;

public enum EnumProduto
{
    PRODUTO_UM,
    PRODUTO_DOIS,
    PRODUTO_TRES,
    /// <summary>
    /// P1, Adubo and Hidraulica all share the value of PRODUTO_UM. `Enum.Parse` accepts any of
    /// these names, but which name `ToString` returns for a shared value is not defined.
    /// </summary>
    P1 = PRODUTO_UM,
    P2 = PRODUTO_DOIS,
    P3 = PRODUTO_TRES,
    Adubo = PRODUTO_UM,
    Hidraulica = PRODUTO_UM
}

public abstract class ComandoMotorFertil : Message<AvisosControlador>
{
    protected ComandoMotorFertil(IdentidadeDispositivo solicitante, IdentidadeDispositivoControlando? identidade, LocalControlador secao, EnumProduto enumProduto)
    {
        Solicitante = solicitante;
        Identidade = identidade;
        Secao = secao;
        EnumProduto = enumProduto;
    }

    public IdentidadeDispositivo Solicitante { get; }
    public IdentidadeDispositivoControlando? Identidade { get; }
    public LocalControlador Secao { get; set; }
    public EnumProduto EnumProduto { get; set; }
}

public sealed class ComandoFertilPeso : ComandoMotorFertil
{
    public ComandoFertilPeso() : this(IdentidadeDispositivo.Nenhum, null, LocalControlador.Principal, 0, 0, EnumProduto.PRODUTO_UM)
    {
    }

    public ComandoFertilPeso(IdentidadeDispositivo solicitante, IdentidadeDispositivoControlando? identidade, LocalControlador secao, float rpmTeste,
        float quantidadeDeVoltas, EnumProduto enumProduto) : base(solicitante, identidade, secao, enumProduto)
    {
        RpmTeste = rpmTeste;
        QuantidadeDeVoltas = quantidadeDeVoltas;
    }

    /// <summary>
    /// When `ligar` is false, the rpm becomes 0. The integer `secao` is cast straight to the
    /// product, so 1 with rpm 120 gives PRODUTO_DOIS at 120. Integers outside 0 to 2 give unnamed
    /// values.
    /// </summary>
    public ComandoFertilPeso(IdentidadeDispositivo solicitante, IdentidadeDispositivoControlando? identidade, bool ligar, int secao, float rpmTeste,
        float quantidadeDeVoltas) : this(solicitante, identidade, LocalControlador.AplicativoLocal, ligar ? rpmTeste : 0, quantidadeDeVoltas, (EnumProduto)secao)
    {
    }

    public float RpmTeste { get; set; }
    public float QuantidadeDeVoltas { get; set; }
}

public sealed class ComandoFertilTestRpm : ComandoMotorFertil
{
    public ComandoFertilTestRpm() : this(IdentidadeDispositivo.Nenhum, null, LocalControlador.Principal, 0, new Second(0), EnumProduto.PRODUTO_UM)
    {
    }

    public ComandoFertilTestRpm(IdentidadeDispositivo solicitante, IdentidadeDispositivoControlando? identidade, LocalControlador secao, float rpmMaximo,
        Second tempoParaMotorRodar, EnumProduto enumProduto) : base(solicitante, identidade, secao, enumProduto)
    {
        RpmMaximo = rpmMaximo;
        TempoParaMotorRodar = tempoParaMotorRodar;
    }

    /// <summary>
    /// Follows the same rules as the shorthand `ComandoFertilPeso` constructor: the rpm is 0 when
    /// off, and the integer is cast to the product.
    /// </summary>
    public ComandoFertilTestRpm(IdentidadeDispositivo solicitante, IdentidadeDispositivoControlando? identidade, bool ligar, int secao, float rpmMaximo,
        Second tempoParaMotorRodar) : this(solicitante, identidade, LocalControlador.AplicativoLocal, ligar ? rpmMaximo : 0, tempoParaMotorRodar, (EnumProduto)secao)
    {
    }

    public float RpmMaximo { get; set; }
    /// <summary>
    /// Read as seconds when the motor run time is built.
    /// </summary>
    public Second TempoParaMotorRodar { get; set; }
}

public sealed class ComandoFertilVolume : ComandoMotorFertil
{
    public ComandoFertilVolume() : this(IdentidadeDispositivo.Nenhum, null, LocalControlador.Principal, new Kilogram(0), 0, EnumProduto.PRODUTO_UM)
    {
    }

    public ComandoFertilVolume(IdentidadeDispositivo solicitante, IdentidadeDispositivoControlando? identidade, LocalControlador secao, Kilogram peso,
        float rpmTeste, EnumProduto enumProduto) : base(solicitante, identidade, secao, enumProduto)
    {
        Peso = peso;
        RpmTeste = rpmTeste;
    }

    public Kilogram Peso { get; set; }
    public float RpmTeste { get; set; }
    /// <summary>
    /// No constructor sets this, so it stays null unless assigned. With null, the volume handler
    /// sends no turn count.
    /// </summary>
    public float? CalibracaoProduto { get; set; }
}

public sealed class ComandoFertilVelocidadeSimulada : Message<AvisosControlador>
{
    /// <summary>
    /// The -1 values act as "not set" markers. A null speed also becomes -1 km/h.
    /// </summary>
    public ComandoFertilVelocidadeSimulada() : this(IdentidadeDispositivo.Nenhum, null, null, -1, -1, -1)
    {
    }

    public ComandoFertilVelocidadeSimulada(IdentidadeDispositivo solicitante, IdentidadeDispositivoControlando? identidade, KilometrePerHour? velocidadeSimulada,
        float dose1, float dose2, float dose3)
    {
        Solicitante = solicitante;
        Identidade = identidade;
        VelocidadeSimulada = velocidadeSimulada ?? new KilometrePerHour(-1);
        Dose1 = dose1;
        Dose2 = dose2;
        Dose3 = dose3;
    }

    public IdentidadeDispositivo Solicitante { get; }
    public IdentidadeDispositivoControlando? Identidade { get; }
    public KilometrePerHour VelocidadeSimulada { get; set; }
    public float Dose1 { get; set; }
    public float Dose2 { get; set; }
    public float Dose3 { get; set; }
}

public sealed class ComandoFertil
{
    public float DoseProduto1 { get; set; }
    public float DoseProduto2 { get; set; }
    public float DoseProduto3 { get; set; }
}

public sealed class ComandoFertilCapacidadeDoTanque
{
    public float QuantidadeProduto { get; set; }
}

public sealed class TabelaDoseMinimaMaxima
{
    public TabelaDoseMinimaMaxima()
    {
    }

    /// <summary>
    /// All properties are get-only. The parameterless constructor leaves them at their defaults.
    /// </summary>
    public TabelaDoseMinimaMaxima(KilometrePerHour velocidade, float rpmMaximo, float doseMaxima, float rpmMinimo, float doseMinima, bool foraDosLimites)
    {
        Velocidade = velocidade;
        RpmMaximo = rpmMaximo;
        DoseMaxima = doseMaxima;
        RpmMinimo = rpmMinimo;
        DoseMinima = doseMinima;
        ForaDosLimites = foraDosLimites;
    }

    public KilometrePerHour Velocidade { get; }
    public float RpmMaximo { get; }
    public float DoseMaxima { get; }
    public float RpmMinimo { get; }
    public float DoseMinima { get; }
    public bool ForaDosLimites { get; }
}
