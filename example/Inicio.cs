using UnityEngine;

/// <summary>
/// The host's part before the race: what the game's menu scene would have set, the score server's
/// address, and the "Prisma" scene registered and loaded.
/// </summary>
public static class Inicio
{
    public static void Preparar(string nome, string servlet)
    {
        Globais.userName = nome;
        Globais.prismaColor = new Color(0.8f, 0.1f, 0.1f, 1);
        Globais.webWidth = 800;
        Globais.webHeight = 600;
        Globais.fsWidth = 1280;
        Globais.fsHeight = 720;
        Screen.SetResolution(Globais.webWidth, Globais.webHeight, false);
        if (servlet != null) ServerConnection.servlet = servlet;
        EngineHost.RegisterScene("Prisma", Cena.Construir);
        EngineHost.LoadScene("Prisma");
    }
}
