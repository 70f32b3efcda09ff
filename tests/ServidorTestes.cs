/*
 * Runs the race against a score server started on a free loopback port for each test, and checks
 * several flows: a finished lap reaches the ranking, and the challenge list loads a rival's ghost
 * and time. It also checks that unknown names, a silent server and a missing server all leave the
 * player with her own ghost. Dispose stops the server after each test.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>What the race does with the score server, against its stand-in on the loopback address.</summary>
public class ServidorTestes : IDisposable
{
    readonly ServidorPontos servidor;
    readonly string servlet;

    public ServidorTestes()
    {
        // Port 0 makes the system pick a free port, and stopping the listener releases it so
        // ServidorPontos can bind that same port.
        var livre = new TcpListener(IPAddress.Loopback, 0);
        livre.Start();
        var porta = ((IPEndPoint)livre.LocalEndpoint).Port;
        livre.Stop();
        servidor = ServidorPontos.Iniciar(porta);
        servlet = "http://127.0.0.1:" + porta + "/score";
    }

    public void Dispose() => servidor.Parar();

    /// <summary>
    /// Starts a race for the name against this server, completes one lap and draws a frame, then
    /// returns the text drawn at (707, 33), which the tests treat as the lap time.
    /// </summary>
    string VoltaDe(string nome)
    {
        Jogo.Largar(nome, servlet);
        Jogo.Volta();
        EngineHost.Frame();
        return Jogo.Em(707, 33);
    }

    [Fact]
    public void MelhorVoltaVaiAoServidorEMostraOLugarNoRanking()
    {
        VoltaDe("ana");
        Assert.Equal("Lugar no ranking: ", Jogo.Em(590, 105));
        Assert.Equal("1", Jogo.Em(745, 105));
    }

    [Fact]
    public void DesafiarListaORankingEUmaLinhaCarregaOFantasmaEOTempoDoRival()
    {
        var tempoDaAna = VoltaDe("ana");
        Jogo.Largar("bia", servlet);
        // The click at (120, 20) asks for the ranking, and while the list is open the game is
        // paused with timeScale at 0. The first row shows the rival's name and time.
        EngineHost.Click(120, 20);
        EngineHost.Run(0.1f);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("ana " + tempoDaAna, Jogo.Em(15, 41));

        // Picking the row loads ana's ghost, which waits at the origin until the next lap starts.
        // Her time and name fill the rival labels and play resumes.
        EngineHost.Click(50, 50);
        EngineHost.Frame();
        Assert.Equal(Vector3.zero, Jogo.Objeto("Fantasma").position);
        EngineHost.Run(0.1f);
        Assert.Equal(tempoDaAna, Jogo.Em(707, 13));
        Assert.Equal("ana", Jogo.Em(30, 15));
        Assert.Equal(1, Time.timeScale);
        Assert.True(Globais.ghostReplay.Length > 10);

        // On bia's next lap the ghost runs ana's lap.
        Jogo.Dirigir(1, () => Jogo.Carro.transform.position.z > 4);
        EngineHost.Run(0.5f);
        Assert.NotEqual(Vector3.zero, Jogo.Objeto("Fantasma").position);
    }

    [Fact]
    public void NomeDigitadoCarregaORivalENomeSemVoltaVoltaAoProprioFantasma()
    {
        var tempoDaAna = VoltaDe("ana");
        Jogo.Largar("bia", servlet);
        EngineHost.Click(50, 20);
        // Three backspaces clear "bia" from the name box at (50, 20) before typing a name with no
        // lap on the server. The ghost name stays bia and ghostTime stays -1.
        EngineHost.Type("\b\b\bzé");
        EngineHost.Frame();
        EngineHost.Click(120, 20);
        EngineHost.Run(0.2f);
        Assert.Equal("bia", Globais.ghostName);
        Assert.Equal("bia", Jogo.Em(30, 15));
        Assert.Equal(-1, Recorder.ghostTime);

        // With no ghost ever loaded, bia's own lap is still her ghost on the next lap.
        Jogo.Volta();
        Jogo.Dirigir(1, () => Jogo.Carro.transform.position.z > 4);
        EngineHost.Run(0.5f);
        Assert.NotEqual(Vector3.zero, Jogo.Objeto("Fantasma").position);

        EngineHost.Click(50, 20);
        EngineHost.Type("\b\b\bana");
        EngineHost.Frame();
        EngineHost.Click(120, 20);
        EngineHost.Run(0.1f);
        Assert.Equal(tempoDaAna, Jogo.Em(707, 13));
        Assert.Equal("ana", Globais.ghostName);

        // A server that never answers trips the download's time-out, and bia falls back to her own name.
        var mudo = new TcpListener(IPAddress.Loopback, 0);
        mudo.Start();
        ServerConnection.servlet = "http://127.0.0.1:" + ((IPEndPoint)mudo.LocalEndpoint).Port + "/score";
        // mudo listens but never reads or replies, so the request can only end through the wait
        // set here.
        EngineHost.RequestWait = TimeSpan.FromSeconds(0.5);
        EngineHost.Click(50, 20);
        EngineHost.Type("\b\b\bcid");
        EngineHost.Frame();
        EngineHost.Click(120, 20);
        EngineHost.Run(21);
        mudo.Stop();
        Assert.Equal("bia", Jogo.Em(30, 15));
        Assert.Equal(-1, Recorder.ghostTime);
    }

    [Fact]
    public void ComOServidorForaDesafiarMantemACaixaDoNome()
    {
        // With SemServidor the challenge request fails, so the name box and the Desafiar button
        // stay on screen and a line starting "erro: " is logged.
        Jogo.Largar("bia", Jogo.SemServidor);
        EngineHost.Click(120, 20);
        EngineHost.Run(0.2f);
        Assert.Contains(EngineHost.Drawing, d => d.Text == "Desafiar");
        Assert.DoesNotContain(EngineHost.Drawing, d => d.Text == "Voltar");
        Assert.Contains(EngineHost.Log, l => l.StartsWith("erro: "));
    }

    [Fact]
    public void EstatisticasDevolvemOTextoDoServidor()
    {
        VoltaDe("ana");
        var tempo = Recorder.bestTime;
        string recebido = null;
        // Taking erro before texto makes a failed call show up as a mismatch. The expected reply
        // is the ranking place and best time joined by ';', with the time in invariant culture.
        Jogo.Script<ServerConnection>("Prisma").StartCoroutine(ServerConnection.GetStats("ana", Track.dir, (texto, erro) => recebido = erro ?? texto));
        EngineHost.Run(0.1f);
        Assert.Equal("1;" + tempo.ToString(System.Globalization.CultureInfo.InvariantCulture), recebido);
    }
}
