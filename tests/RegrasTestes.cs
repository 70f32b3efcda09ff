/*
 * Xunit tests that drive the "Prisma" scene through Jogo and check the race rules, the messages on
 * bad input and the replay byte format. Most tests first call Jogo.Largar or Jogo.Iniciar, which
 * reset the engine host and the static fields of the scripts. The tests then read results from
 * those shared statics and from EngineHost's draw list, sound list and log. Shared static state is
 * the reason the tests must not run in parallel.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules and error paths that the race rests on.</summary>
public class RegrasTestes
{
    /// <summary>The car passes a checkpoint; true when that crossing started or ended a lap (a lap start fills the turbo).</summary>
    static bool Cruza(string checkpoint, Collider quem = null)
    {
        // Turbo is zeroed first, so a lap start refilling it is the only way the result can be
        // true.
        Globais.turbo = 0;
        // When no collider is given, the car's own collider is used; passing another object's
        // collider checks that only the car counts.
        Jogo.Script<Checkpoint>(checkpoint).OnTriggerEnter(quem ?? Jogo.Carro.collider);
        return Globais.turbo > 0;
    }

    [Theory]
    [InlineData(true, "Checkpoint1", "Checkpoint2")]
    [InlineData(false, "Checkpoint2", "Checkpoint1")]
    public void PistaContaAVoltaSoComOsCheckpointsNaOrdemDoSentido(bool sentido, string primeiro, string segundo)
    {
        Jogo.Largar();
        Track.dir = sentido;
        Assert.Equal(3, Jogo.Script<Track>("Checkpoints").checkpoints.Count);
        // The water's collider touching the finish line must not start a lap.
        Assert.False(Cruza("Chegada", GameObject.Find("Agua").collider));
        Assert.True(Cruza("Chegada"));
        // Crossing the finish again with no checkpoints between does not end the lap.
        Assert.False(Cruza("Chegada"));
        Cruza(segundo);
        Cruza(primeiro);
        // Checkpoints taken against the track direction do not close the lap.
        Assert.False(Cruza("Chegada"));
        Cruza(primeiro);
        Cruza(segundo);
        Assert.True(Cruza("Chegada"));
    }

    [Fact]
    public void VoltaMaisLentaOuFantasmaEmEsperaNaoTrocamOFantasma()
    {
        Jogo.Largar();
        var recorder = Jogo.Script<Recorder>("Prisma");
        // The first reset starts a lap and the second ends it after about one second, so that time
        // becomes both the ghost and the best time.
        recorder.ResetRecording();
        EngineHost.Run(1);
        recorder.ResetRecording();
        var fantasma = Globais.ghostScore;
        Assert.Equal(fantasma, Recorder.bestTime);

        // A two-second lap is slower, so the ghost and the best time stay, and the HUD at (707,
        // 33) shows the ghost time.
        EngineHost.Run(2);
        recorder.ResetRecording();
        Assert.Equal(fantasma, Globais.ghostScore);
        Assert.Equal(fantasma, Recorder.bestTime);
        Assert.Equal(Menu.FormatTime(fantasma), Jogo.Em(707, 33));

        // After WaitForGhost a faster half-second lap lowers the best time but leaves the ghost as
        // it was.
        recorder.WaitForGhost();
        EngineHost.Run(0.5f);
        recorder.ResetRecording();
        Assert.Equal(fantasma, Globais.ghostScore);
        Assert.True(Recorder.bestTime < fantasma);
    }

    [Fact]
    public void DiferencaParaOFantasmaTemSinalEEmpateContaComoMais()
    {
        Jogo.Largar();
        var menu = Jogo.Script<Menu>("Main Camera");
        Globais.ghostScore = 10;
        // A 9-second lap against a 10-second ghost shows -00:01.000 in the green style.
        menu.TerminouVolta(9);
        EngineHost.Frame();
        Assert.Equal("-00:01.000", Jogo.Em(395, 80));
        Assert.Equal("GuiStyleMenuVerde", EngineHost.Drawing.Last(d => d.Rect.x == 395).Style);
        menu.TerminouVolta(10);
        EngineHost.Frame();
        // A tie gets the plus sign.
        Assert.Equal("+00:00.000", Jogo.Em(395, 80));
        Globais.ghostScore = -1;
        // With no ghost (-1), nothing is drawn at that point.
        menu.TerminouVolta(10);
        EngineHost.Frame();
        Assert.Null(Jogo.Em(395, 80));
    }

    [Fact]
    public void TempoFormatadoDaVoltaDeMinutosASegundos()
    {
        Assert.Equal("01:15.500", Menu.FormatTime(75.5f));
        // 3675.5 s is 61 minutes and 15.5 s, yet it shows 01:15.500.
        Assert.Equal("01:15.500", Menu.FormatTime(3675.5f));
        Assert.Equal("00:00.000", Menu.FormatTime(0));
    }

    [Fact]
    public void TurboEmReNaoGastaNemMultiplica()
    {
        Jogo.Largar();
        EngineHost.SetAxis("Vertical", -1);
        EngineHost.SetAxis("Turbo", 1);
        EngineHost.Run(0.3f);
        // In reverse, the held turbo neither multiplies the motor input nor uses turbo or plays
        // Nitro.
        Assert.Equal(-1, Jogo.Script<Car>("Prisma").motorInput);
        Assert.Equal(Globais.turboMax, Globais.turbo);
        Assert.DoesNotContain("Nitro", EngineHost.Played);
    }

    [Fact]
    public void SomDeColisaoMetalSoParaGradeENenhumParaOutrasEtiquetas()
    {
        Jogo.Largar();
        var som = Jogo.Script<CollisionSound>("Choque");
        som.OnTriggerEnter(GameObject.Find("Grade").collider);
        som.OnTriggerEnter(GameObject.Find("Chegada").collider);
        som.OnTriggerEnter(GameObject.Find("PosteLuz").collider);
        // Three triggers give exactly Metal and then Seco, so one of the two non-Grade objects
        // plays no sound.
        Assert.Equal(new[] { "Metal", "Seco" }, EngineHost.Played.Where(s => s == "Metal" || s == "Seco"));
    }

    [Fact]
    public void DadosDoCaminhoComTamanhoErradoSaoIgnoradosEZoomCertoMudaACamera()
    {
        Jogo.Iniciar();
        var segue = Jogo.Script<PathFollow>("Camera Caminho");
        segue.rotationData = "1 2 3";
        segue.zoomData = "20 30 40 50 60 70";
        // Awake checks each data string's entry count: the three rotation values are rejected,
        // while the six zoom values are accepted.
        segue.Awake();
        Assert.Contains("Rotation data has an incorrect number of entries!", EngineHost.Log);
        Assert.False(segue.extraRotation);
        Assert.True(segue.extraZoom);
        EngineHost.Run(1);
        Assert.InRange(GameObject.Find("Camera Caminho").camera.fieldOfView, 20, 70);
        // A field of view other than 60 shows that the zoom data is really applied.
        Assert.NotEqual(60, GameObject.Find("Camera Caminho").camera.fieldOfView);

        segue.zoomData = "1";
        // Awake checks again on each call, so a bad value switches extraZoom back off.
        segue.Awake();
        Assert.Contains("Zoom data has an incorrect number of entries!", EngineHost.Log);
        Assert.False(segue.extraZoom);
    }

    [Fact]
    public void CaminhoParaTrasSemLaçoParaNoPontoFinal()
    {
        Jogo.Iniciar();
        var segue = Jogo.Script<PathFollow>("Camera Caminho");
        segue.loop = false;
        segue.direction = Direction.Backward;
        segue.endpoint = 3;
        segue.Awake();
        Assert.Equal(-1, segue.dir);
        // Twenty seconds lets the backward, non-looping path reach endpoint 3, and one more second
        // must not move the camera.
        EngineHost.Run(20);
        var parada = GameObject.Find("Camera Caminho").transform.position;
        EngineHost.Run(1);
        Assert.Equal(parada, GameObject.Find("Camera Caminho").transform.position);
        Assert.Equal(3, segue.count);

        // Ease-out alone slows the last segment down into the same end point.
        segue.easeOut = true;
        segue.Awake();
        // Awake alone does not restart the movement, so Start is run again as a coroutine.
        segue.StartCoroutine(segue.Start());
        EngineHost.Run(20);
        Assert.True((GameObject.Find("Camera Caminho").transform.position - parada).magnitude < 0.5f);
    }

    [Fact]
    public void ReplayViraBytesDe140PorAmostraEVoltaIgual()
    {
        var a = new ReplayObject();
        a.Assign(new Vector3(1, 2, 3), new Quaternion(0.1f, 0.2f, 0.3f, 0.9f), new Vector3(4, 5, 6), Quaternion.identity,
            new Vector3(7, 8, 9), Quaternion.identity, new Vector3(-1, -2, -3), Quaternion.identity, new Vector3(0.5f, 0, 0), new Quaternion(0, 0, 1, 0));
        var bytes = ReplaySerializer.ReplayObjectArrayToByteArray(new[] { a, a });
        // Each sample takes 140 bytes, so two samples take 280.
        Assert.Equal(280, bytes.Length);
        Assert.Equal(bytes.Take(140), ReplaySerializer.ReplayObjectToByteArray(a));
        // Reading only the second 140 bytes gives back exactly one equal sample.
        var b = ReplaySerializer.ReplayObjectArrayFromByteArray(bytes.Skip(140).ToArray()).Single();
        Assert.Equal((a.p, a.r, a.pFL, a.pFR, a.pBL, a.pBR, a.rBR), (b.p, b.r, b.pFL, b.pFR, b.pBL, b.pBR, b.rBR));
        var hex = ReplaySerializer.ByteArrayToHexString(bytes);
        // The hex text uses two characters per byte: 280 × 2 = 560.
        Assert.Equal(560, hex.Length);
        Assert.Equal(bytes, ReplaySerializer.HexStringToByteArray(hex));
    }
}
