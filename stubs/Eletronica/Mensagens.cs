// Stand-in for the spreader electronics' messages: network, TRC controllers, position sensors and motor controllers.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados
{
    public sealed record RedeDispositivo(RedeDispositivo.Tipo TipoRede)
    {
        public enum Tipo
        {
            Serial,
            ControladorPecas
        }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;

    public sealed record ConectarRedeEletronica(IdentidadeDispositivo Solicitante, RedeDispositivo Rede, string Porta, uint Baudrate, bool Reconectar)
        : Message<AvisosSessaoDoDispositivo>;

    public sealed record DesconectarRedeEletronica(IdentidadeDispositivo Solicitante, RedeDispositivo Rede) : Message<AvisosSessaoDoDispositivo>;
}

namespace Solribex.Maquina.Embarcado.Microcontroladores.Mensagens.ModuloTrc.Controle.Dados
{
    public sealed record IdentidadeTrcControle(IdentidadeTrcControle.Tipo TipoTrc)
    {
        public enum Tipo
        {
            Principal,
            Espelho,
            Rubi
        }
    }

    public sealed record IdentidadeMicrocontrolador(int Valor);

    public sealed class ConfiguracaoTrcControle(IdentidadeTrcControle identidade)
    {
        public IdentidadeTrcControle Identidade { get; set; } = identidade;
    }

    public sealed record TrcControle(IdentidadeMicrocontrolador IdentidadeMicrocontrolador, ConfiguracaoTrcControle Configuracao)
    {
        public IdentidadeTrcControle IdentidadeTrcControle => Configuracao.Identidade;
    }

    public enum AvisosTrcControle
    {
        Sucesso,
        RedeDesconectada,
        TrcNaoEncontrado
    }
}

namespace Solribex.Maquina.Embarcado.Microcontroladores.Mensagens.ModuloTrc.Controle
{
    using Solribex.Maquina.Embarcado.Microcontroladores.Mensagens.ModuloTrc.Controle.Dados;

    public sealed record ObterTodasTrcControle(IdentidadeDispositivo Solicitante) : Message<Result<List<TrcControle>, AvisosTrcControle>>;

    public sealed record ConfigurarTrcControle(IdentidadeDispositivo Solicitante, IdentidadeMicrocontrolador IdentidadeMicrocontrolador, ConfiguracaoTrcControle Configuracao)
        : Message<AvisosTrcControle>;
}

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados
{
    public enum TipoSensorPosicao
    {
        Nenhum,
        NaoConfigurado,
        SemSensor,
        Interno,
        Gps,
        SensorGNSS,
        AntenaRTK,
        AntenaCab,
        HughesSt900,
        IdentificadorPositivo,
        PosicaoControlador,
        SensorDeAreaCampoPreciso,
        SistemasGps,
        SistemasGnss,
        Analogico,
        SimuladorArquivo,
        SimuladorFigthGear,
        PortaSerialGPRMC,
        PortaSerialGPVTG,
        PortaSerialGPGGA,
        PortaSerialGPGSA,
        PortaSerialGPGSV,
        PortaSerialGNRMC,
        PortaSerialGNVTG,
        PortaSerialGNGGA,
        PortaSerialGNGSA,
        PortaSerialGNGSV,
        PortaSerialComTempo,
        SelecionarTipoSensorPosicao
    }
}

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSimulado
{
    using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;

    public enum AvisosComponenteSimulado
    {
        Nenhum,
        RedeDesconectada
    }

    public abstract record AlterarSensorPosicao(IdentidadeDispositivo Solicitante, bool Ligar, string Origem, TipoSensorPosicao Tipo)
        : Message<AvisosComponenteSimulado>;

    public sealed record AlterarSensorPosicaoSerial(IdentidadeDispositivo Solicitante, bool Ligado, string Porta, uint Baudrate, bool Preciso, TipoSensorPosicao TipoSensor)
        : AlterarSensorPosicao(Solicitante, Ligado, Porta, TipoSensor);

    public sealed record AlterarSensorPosicaoArquivo(IdentidadeDispositivo Solicitante, int Intervalo, string Arquivo)
        : AlterarSensorPosicao(Solicitante, Intervalo > 0, Arquivo, TipoSensorPosicao.SimuladorArquivo)
    {
        public AlterarSensorPosicaoArquivo(IdentidadeDispositivo solicitante, bool ligado, string arquivo) : this(solicitante, ligado ? 50 : 0, arquivo)
        {
        }
    }

    public sealed record AlterarSensorPosicaoFligthGear(IdentidadeDispositivo Solicitante, bool Ligado, string Endereco, bool Preciso)
        : AlterarSensorPosicao(Solicitante, Ligado, Endereco, TipoSensorPosicao.SimuladorFigthGear);

    public sealed record AlterarSensorPosicaoAnalogico(IdentidadeDispositivo Solicitante, bool Ligado = false)
        : AlterarSensorPosicao(Solicitante, Ligado, string.Empty, TipoSensorPosicao.Analogico);
}

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSimulado.ModuloBasico
{
    using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
    using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSimulado;

    public sealed record AlterarSensorPosicaoPrecisoSerial(IdentidadeDispositivo Solicitante, bool Ligado, string Porta, uint Baudrate, bool Preciso, TipoSensorPosicao TipoSensor)
        : AlterarSensorPosicao(Solicitante, Ligado, Porta, TipoSensor);

    public sealed record AlterarSensorPosicaoPrecisoArquivo(IdentidadeDispositivo Solicitante, int Intervalo, string Arquivo)
        : AlterarSensorPosicao(Solicitante, Intervalo > 0, Arquivo, TipoSensorPosicao.SimuladorArquivo);

    public sealed record AlterarSensorPosicaoPrecisoFligthGear(IdentidadeDispositivo Solicitante, bool Ligado, string Endereco)
        : AlterarSensorPosicao(Solicitante, Ligado, Endereco, TipoSensorPosicao.SimuladorFigthGear);
}

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens
{
    public enum AvisosComponente
    {
        Nenhum,
        RedeDesconectada
    }

    public sealed record EstadoMotor(float Rpm, float Voltas, bool Ligado);

    public sealed record AcionarMotor(IdentidadeDispositivo Solicitante, int Secao, float Rpm, float? Voltas, TimeSpan? Tempo) : Message<AvisosComponente>;

    public sealed record ObterEstadoMotor(IdentidadeDispositivo Solicitante, int Secao) : Message<Result<EstadoMotor, AvisosComponente>>;
}

namespace Solribex.Maquina.Controladores.Mensagens.Controladores
{
    using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;

    public sealed record IniciarTrabalhoControlador(IdentidadeDispositivo Solicitante, IdentidadeDispositivoControlando Identidade,
        Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados.IdentidadeTrabalhoPorAplicacao Trabalho) : Message<AvisosControlador>;

    public sealed record FinalizarTrabalhoControlador(IdentidadeDispositivo Solicitante, IdentidadeDispositivoControlando Identidade) : Message<AvisosControlador>;

    public sealed record ControladorTrabalhandoAlterado(IdentidadeDispositivoControlando Identidade, bool Trabalhando,
        Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados.IdentidadeTrabalhoPorAplicacao? Trabalho = null);

    public enum AvisosControlador
    {
        Sucesso = 0,
        ComandoExecutado = 0,
        RedeDesconectada,
        EXCEPTION
    }
}

namespace Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados
{
    public sealed record IdentidadeComponente(int Valor);
}

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloFrequencia.ControladoresMotorEletrico.Dados
{
    public sealed record ConfiguracaoControladorMotorEletrico(float RpmMaximo, float Aceleracao);

    public sealed record ControladorMotorEletrico(ConfiguracaoControladorMotorEletrico Configuracao);

    public enum AvisosControladorMotorEletrico
    {
        Ok,
        RedeDesconectada
    }
}

namespace Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloFrequencia.ControladoresMotorEletrico
{
    using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloFrequencia.ControladoresMotorEletrico.Dados;
    using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;

    public sealed record ObterControladorMotorEletrico(IdentidadeDispositivo Solicitante, IdentidadeComponente IdentidadeComponente, bool AtualizarDaRede, bool Aguardar)
        : Message<Result<ControladorMotorEletrico, AvisosControladorMotorEletrico>>;

    public sealed record ConfigurarControladorMotorEletrico(IdentidadeDispositivo Solicitante, IdentidadeComponente IdentidadeComponente,
        ConfiguracaoControladorMotorEletrico Configuracao) : Message<AvisosControladorMotorEletrico>;
}

namespace Solribex.Framework.Infraestrutura.Native
{
    public class SerialPortFactory
    {
        public virtual string[] GetPortNames() => System.IO.Ports.SerialPort.GetPortNames();
    }
}
