using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the scripts keep global state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the "Prisma" scene as the start program does, from a clean engine and clean statics.</summary>
static class Jogo
{
    public const string SemServidor = "http://127.0.0.1:9/score";

    public static void Iniciar(string nome = "ana", string servlet = SemServidor)
    {
        EngineHost.Reset();
        Globais.ghostName = "";
        Globais.ghostReplay = new ReplayObject[0];
        Globais.ghostScore = -1;
        Globais.ghostInterval = 0;
        Globais.turbo = Globais.turboMax;
        Globais.replay = false;
        Recorder.bestTime = -1;
        Recorder.ghostTime = -1;
        Track.dir = true;
        Menu.showFPS = false;
        typeof(Menu).GetField("blurOff", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(Menu).GetField("voltaAnterior", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "00:00.000");
        Inicio.Preparar(nome, servlet);
    }

    /// <summary>Starts and runs the countdown through to PLAY.</summary>
    public static void Largar(string nome = "ana", string servlet = SemServidor)
    {
        Iniciar(nome, servlet);
        EngineHost.Run(6);
    }

    public static GameObject Carro => GameObject.Find("Prisma");
    public static Transform Objeto(string nome) => GameObject.Find(nome).transform;
    public static T Script<T>(string objeto) where T : Component => (T)GameObject.Find(objeto).GetComponent(typeof(T));

    /// <summary>The text last drawn with its rect at that point of the screen, or null.</summary>
    public static string Em(float x, float y) => EngineHost.Drawing.LastOrDefault(d => d.Rect.x == x && d.Rect.y == y)?.Text;

    public static void Dirigir(float vertical, System.Func<bool> ate)
    {
        EngineHost.SetAxis("Vertical", vertical);
        for (int n = 0; n < 1200 && !ate(); n++) EngineHost.Frame();
        Assert.True(ate());
    }

    /// <summary>A lap: forward over the finish line past both checkpoints, then back in reverse over the finish line.</summary>
    public static void Volta()
    {
        Dirigir(1, () => Carro.transform.position.z > 45);
        Dirigir(-1, () => Carro.transform.position.z < 3);
        EngineHost.SetAxis("Vertical", 0);
    }
}
