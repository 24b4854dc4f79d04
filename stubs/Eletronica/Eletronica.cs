// Stand-in for the spreader electronics (a device): network on one serial port, its TRC, position sensors and section motors.
using System.Diagnostics;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Embarcado.Componentes.Mensagens;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloFrequencia.ControladoresMotorEletrico;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloFrequencia.ControladoresMotorEletrico.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSimulado;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSimulado.ModuloBasico;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Embarcado.Microcontroladores.Mensagens.ModuloTrc.Controle;
using Solribex.Maquina.Embarcado.Microcontroladores.Mensagens.ModuloTrc.Controle.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

namespace Solribex.Maquina.Embarcado;

public sealed class Eletronica
{
    private readonly string porta;
    private readonly TrcControle trc = new(new IdentidadeMicrocontrolador(1), new ConfiguracaoTrcControle(new IdentidadeTrcControle(IdentidadeTrcControle.Tipo.Rubi)));
    private readonly Dictionary<int, Motor> motores = [];
    private readonly Dictionary<IdentidadeComponente, ControladorMotorEletrico> controladoresMotor = [];
    private bool conectada;

    public Eletronica(Bus bus, string porta)
    {
        this.porta = porta;
        RegistrarControladoresMotor(bus);
        bus.RegisterHandler<IniciarTrabalhoControlador, AvisosControlador>(async (m, token) =>
        {
            if (!conectada)
                return AvisosControlador.RedeDesconectada;
            await bus.Publish(new ControladorTrabalhandoAlterado(m.Identidade, true, m.Trabalho), token);
            return AvisosControlador.Sucesso;
        });
        bus.RegisterHandler<FinalizarTrabalhoControlador, AvisosControlador>(async (m, token) =>
        {
            lock (motores)
                motores.Clear();
            await bus.Publish(new ControladorTrabalhandoAlterado(m.Identidade, false), token);
            return AvisosControlador.Sucesso;
        });
        bus.RegisterHandler<ConectarRedeEletronica, AvisosSessaoDoDispositivo>(m =>
        {
            conectada = m.Porta == this.porta;
            return conectada ? AvisosSessaoDoDispositivo.Sucesso : AvisosSessaoDoDispositivo.RedeEletronicaIndisponivel;
        });
        bus.RegisterHandler<DesconectarRedeEletronica, AvisosSessaoDoDispositivo>(_ =>
        {
            conectada = false;
            return AvisosSessaoDoDispositivo.Sucesso;
        });
        bus.RegisterHandler<ObterTodasTrcControle, Result<List<TrcControle>, AvisosTrcControle>>(_ =>
            conectada ? new Result<List<TrcControle>, AvisosTrcControle>([trc], AvisosTrcControle.Sucesso) : AvisosTrcControle.RedeDesconectada);
        bus.RegisterHandler<ConfigurarTrcControle, AvisosTrcControle>(m =>
        {
            if (!conectada)
                return AvisosTrcControle.RedeDesconectada;
            if (m.IdentidadeMicrocontrolador != trc.IdentidadeMicrocontrolador)
                return AvisosTrcControle.TrcNaoEncontrado;
            trc.Configuracao.Identidade = m.Configuracao.Identidade;
            return AvisosTrcControle.Sucesso;
        });
        bus.RegisterHandler<AlterarSensorPosicaoSerial, AvisosComponenteSimulado>(AlterarSensor);
        bus.RegisterHandler<AlterarSensorPosicaoPrecisoSerial, AvisosComponenteSimulado>(AlterarSensor);
        bus.RegisterHandler<AlterarSensorPosicaoArquivo, AvisosComponenteSimulado>(AlterarSensor);
        bus.RegisterHandler<AlterarSensorPosicaoPrecisoArquivo, AvisosComponenteSimulado>(AlterarSensor);
        bus.RegisterHandler<AlterarSensorPosicaoFligthGear, AvisosComponenteSimulado>(AlterarSensor);
        bus.RegisterHandler<AlterarSensorPosicaoPrecisoFligthGear, AvisosComponenteSimulado>(AlterarSensor);
        bus.RegisterHandler<AlterarSensorPosicaoAnalogico, AvisosComponenteSimulado>(AlterarSensor);
        bus.RegisterHandler<AcionarMotor, AvisosComponente>(m =>
        {
            if (!conectada)
                return AvisosComponente.RedeDesconectada;
            lock (motores)
                motores[m.Secao] = new Motor(m.Rpm, m.Voltas, m.Tempo);
            return AvisosComponente.Nenhum;
        });
        bus.RegisterHandler<ObterEstadoMotor, Result<EstadoMotor, AvisosComponente>>(m =>
        {
            if (!conectada)
                return AvisosComponente.RedeDesconectada;
            lock (motores)
                return new Result<EstadoMotor, AvisosComponente>(motores.GetValueOrDefault(m.Secao)?.Estado() ?? new EstadoMotor(0, 0, false), AvisosComponente.Nenhum);
        });
    }

    private void RegistrarControladoresMotor(Bus bus)
    {
        bus.RegisterHandler<ObterControladorMotorEletrico, Result<ControladorMotorEletrico, AvisosControladorMotorEletrico>>(m =>
        {
            if (!conectada)
                return AvisosControladorMotorEletrico.RedeDesconectada;
            lock (controladoresMotor)
                return new Result<ControladorMotorEletrico, AvisosControladorMotorEletrico>(controladoresMotor.GetValueOrDefault(m.IdentidadeComponente)
                    ?? new ControladorMotorEletrico(new ConfiguracaoControladorMotorEletrico(RpmMaximoDoMotor, 100)), AvisosControladorMotorEletrico.Ok);
        });
        bus.RegisterHandler<ConfigurarControladorMotorEletrico, AvisosControladorMotorEletrico>(m =>
        {
            if (!conectada)
                return AvisosControladorMotorEletrico.RedeDesconectada;
            lock (controladoresMotor)
                controladoresMotor[m.IdentidadeComponente] = new ControladorMotorEletrico(m.Configuracao);
            return AvisosControladorMotorEletrico.Ok;
        });
    }

    public const float RpmMaximoDoMotor = 1500;

    private readonly Dictionary<Type, AlterarSensorPosicao> sensoresPosicao = [];

    public IReadOnlyList<AlterarSensorPosicao> SensoresPosicao
    {
        get
        {
            lock (sensoresPosicao)
                return [.. sensoresPosicao.Values];
        }
    }

    private AvisosComponenteSimulado AlterarSensor(AlterarSensorPosicao comando)
    {
        if (!conectada)
            return AvisosComponenteSimulado.RedeDesconectada;
        lock (sensoresPosicao)
            if (comando.Ligar)
                sensoresPosicao[comando.GetType()] = comando;
            else
                sensoresPosicao.Remove(comando.GetType());
        return AvisosComponenteSimulado.Nenhum;
    }

    private sealed class Motor(float rpm, float? voltas, TimeSpan? tempo)
    {
        private readonly Stopwatch relogio = Stopwatch.StartNew();

        public EstadoMotor Estado()
        {
            var duracao = tempo ?? (voltas is { } v && rpm > 0 ? TimeSpan.FromMinutes(v / rpm) : TimeSpan.MaxValue);
            var decorrido = relogio.Elapsed < duracao ? relogio.Elapsed : duracao;
            var ligado = rpm > 0 && relogio.Elapsed < duracao;
            return new EstadoMotor(ligado ? rpm : 0, (float)(rpm * decorrido.TotalMinutes), ligado);
        }
    }
}
