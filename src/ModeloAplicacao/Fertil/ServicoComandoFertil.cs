/*
 * Subscribes this service's handlers on the bus in its constructor. The three motor commands each
 * become an `AcionarMotor` request with their own rpm, turns or run time. The tank refill command
 * raises `TanqueAbastecido`, and the simulated speed command is stored before
 * `VelocidadeSimuladaAlterada` is raised. Both of those reply `Sucesso` at once.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.Mensagens.Fertil.ComandoFertilEspecifico;
using Solribex.Maquina.Embarcado.Componentes.Mensagens;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Fertil;

public sealed class ServicoComandoFertil
{
    private readonly Bus bus;

    public ServicoComandoFertil(Bus bus)
    {
        this.bus = bus;
        bus.RegisterHandler<ComandoFertilPeso, AvisosControlador>((comando, _) =>
            Acionar(comando, comando.RpmTeste, comando.QuantidadeDeVoltas, null));
        // Runs by time, with no turn count. The duration is read in seconds from
        // `TempoParaMotorRodar`.
        bus.RegisterHandler<ComandoFertilTestRpm, AvisosControlador>((comando, _) =>
            Acionar(comando, comando.RpmMaximo, null, TimeSpan.FromSeconds(comando.TempoParaMotorRodar.Value)));
        // Turns are weight divided by calibration, so 10 over 2.5 gives 4. A null, zero or
        // negative calibration passes null turns.
        bus.RegisterHandler<ComandoFertilVolume, AvisosControlador>((comando, _) =>
            Acionar(comando, comando.RpmTeste, comando.CalibracaoProduto > 0 ? comando.Peso.Value / comando.CalibracaoProduto : null, null));
        bus.RegisterHandler<ComandoAbastecerTanque, AvisosControlador>(comando =>
        {
            TanqueAbastecido?.Invoke(this, comando);
            return AvisosControlador.Sucesso;
        });
        bus.RegisterHandler<ComandoFertilVelocidadeSimulada, AvisosControlador>(comando =>
        {
            // The value is stored before the event fires, so handlers read the new speed.
            VelocidadeSimulada = comando;
            VelocidadeSimuladaAlterada?.Invoke(this, EventArgs.Empty);
            return AvisosControlador.Sucesso;
        });
    }

    public event EventHandler? VelocidadeSimuladaAlterada;

    public event EventHandler<ComandoAbastecerTanque>? TanqueAbastecido;

    public ComandoFertilVelocidadeSimulada? VelocidadeSimulada { get; private set; }

    public async Task<AvisosControlador> Acionar(ComandoMotorFertil comando, float rpm, float? voltas, TimeSpan? tempo)
    {
        // The product is sent as its integer value, from 0 for the first product up to 2. Any
        // result other than `Nenhum` maps to `RedeDesconectada`.
        var avisos = await bus.Send(new AcionarMotor(comando.Solicitante, (int)comando.EnumProduto, rpm, voltas, tempo)).ConfigureAwait(false);
        return avisos == AvisosComponente.Nenhum ? AvisosControlador.Sucesso : AvisosControlador.RedeDesconectada;
    }
}
