/*
 * Creates each object of the scene with its components, sets their tuning fields and hands every
 * script the objects it works with by direct assignment. The order lets later steps refer to
 * earlier ones: car and wheels first, then camera and menu, then the ghost, and only then the
 * recorder, which points at all of them. Program.cs finds several of these objects by name
 * (Prisma, Graphics/BodyCor, Graphics/BodyJanelas, Graphics/BodyAdd, FL Wheel, Main Camera,
 * Fantasma, Camera Caminho), so renaming one of them breaks its commands.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the "Prisma" scene in code, the way the saved scene hands the scripts their objects and
/// field values. The road runs straight along +z from the car's start at the origin.
/// </summary>
public static class Cena
{
    public static void Construir()
    {
        var prisma = Objeto("Prisma", null, 0, 0, 0, "Prisma");
        prisma.AddComponent<Rigidbody>().isKinematic = true;
        prisma.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
        prisma.AddComponent<AudioSource>();
        var car = prisma.AddComponent<Car>();
        var recorder = prisma.AddComponent<Recorder>();
        prisma.AddComponent<ServerConnection>();
        prisma.AddComponent<RestartWhenStuck>().stuckTimeLimit = 2;

        var graphics = Objeto("Graphics", prisma, 0, 0, 0);
        foreach (var parte in new[] { "BodyCor", "BodyJanelas", "BodyPlaca", "BodyReflexivo", "BodyTransparente", "BodyAdd" })
            Objeto(parte, graphics, 0, 0, 0).AddComponent<Renderer>();
        // BodyAdd starts hidden; the mostrar command reports this flag as the brake light.
        GameObject.Find("Graphics/BodyAdd").renderer.enabled = false;

        // Offsets are ±0.8 across and ±1.3 along z, with the front at +z; the next line relies on
        // the order FL, FR, BL, BR.
        var rodas = new[] { Roda("FL Wheel", prisma, -0.8f, 1.3f), Roda("FR Wheel", prisma, 0.8f, 1.3f), Roda("BL Wheel", prisma, -0.8f, -1.3f), Roda("BR Wheel", prisma, 0.8f, -1.3f) };
        car.wheelFL = rodas[0]; car.wheelFR = rodas[1]; car.wheelBL = rodas[2]; car.wheelBR = rodas[3];
        car.frontWheelSteering = true;
        car.frontWheelDrive = true;
        car.minSteeringAngle = 10;
        car.maxSteeringAngle = 30;
        car.highSpeed = 20;
        car.motorDrag = 2;
        car.maxAcceleration = 15;
        car.maxMotorSpeed = 30;
        car.minTorque = 100;
        car.maxTorque = 300;

        var sons = Objeto("Sounds", prisma, 0, 0, 0);
        Objeto("Nitro", sons, 0, 0, 0).AddComponent<AudioSource>();
        var choque = Objeto("Choque", prisma, 0, 0, 0);
        var gatilho = choque.AddComponent<BoxCollider>();
        gatilho.isTrigger = true;
        // The trigger is 0.2 wider on each side in x and z, and 0.1 in y, than the car's 2 × 1.5 ×
        // 4 solid box, so under a box test it meets an obstacle just before the body does.
        gatilho.size = new Vector3(2.4f, 1.7f, 4.4f);
        var som = choque.AddComponent<CollisionSound>();
        som.metalCollisionSound = Objeto("Metal", sons, 0, 0, 0).AddComponent<AudioSource>();
        som.secoCollisionSound = Objeto("Seco", sons, 0, 0, 0).AddComponent<AudioSource>();

        var camera = Objeto("Main Camera", null, 0, 3, -8);
        // Written in full because the plain name Camera means the global-namespace script with the
        // target field, which C# finds before types imported by using.
        camera.AddComponent<UnityEngine.Camera>();
        camera.AddComponent<MotionBlur>();
        camera.AddComponent<Camera>().target = prisma.transform;
        var menu = camera.AddComponent<Menu>();
        menu.recorder = recorder;
        // Each public Texture2D field of Menu, and in the next loop each GUIStyle field, gets an
        // object named after the field, so none stays null and fields added to Menu later are
        // covered too.
        foreach (var campo in typeof(Menu).GetFields().Where(f => f.FieldType == typeof(Texture2D)))
            campo.SetValue(menu, new Texture2D(64, 32) { name = campo.Name });
        foreach (var campo in typeof(Menu).GetFields().Where(f => f.FieldType == typeof(GUIStyle)))
            campo.SetValue(menu, new GUIStyle { name = campo.Name });

        var fantasma = Objeto("Fantasma", null, 0, 0, 0);
        var replay = fantasma.AddComponent<Replay>();
        replay.body = fantasma.transform;
        replay.wheelFL = Objeto("Fantasma FL", fantasma, -0.8f, 0, 1.3f).transform;
        replay.wheelFR = Objeto("Fantasma FR", fantasma, 0.8f, 0, 1.3f).transform;
        replay.wheelBL = Objeto("Fantasma BL", fantasma, -0.8f, 0, -1.3f).transform;
        replay.wheelBR = Objeto("Fantasma BR", fantasma, 0.8f, 0, -1.3f).transform;

        recorder.menu = menu;
        recorder.replay = replay;
        recorder.body = prisma.transform;
        recorder.wheelFL = car.wheelFL; recorder.wheelFR = car.wheelFR; recorder.wheelBL = car.wheelBL; recorder.wheelBR = car.wheelBR;

        // The finish line lies just ahead of the start; a lap runs forward past the checkpoints and back.
        var pista = Objeto("Checkpoints", null, 0, 0, 0);
        pista.AddComponent<Track>();
        // Gates stand at z = 5, 20 and 40 with indices 0, 1 and 2, each a trigger spanning x -8 to
        // 8.
        Checkpoint(pista, "Chegada", 0, 5, true);
        Checkpoint(pista, "Checkpoint1", 1, 20, false);
        Checkpoint(pista, "Checkpoint2", 2, 40, false);

        // The water spans x -17 to -7. With the car's half-width of 1, a box test meets it once
        // the car's centre passes x = -6 (1 + 5), and meets the wall beside it past x = 6.5 (1 +
        // 0.5).
        Caixa("Agua", -12, 20, new Vector3(10, 2, 40), true).AddComponent<ColisaoAgua>();
        Caixa("Muro", 8, 20, new Vector3(1, 3, 60), false);

        Objeto("Ponte01", null, 30, 0, 100);
        Objeto("Ponte02", null, 40, 0, 100);
        Objeto("Pontes", null, 0, 0, 0).AddComponent<ScriptPontes>();

        // One breakable prop of each tag across the road beyond the checkpoints; the box lies on the car's line.
        var etiquetas = new[] { "Caixa", "Grade", "Cone", "Cavalete", "Outdoor", "PlacaDirecao", "PlacaOutra", "PlacaRua", "Semaforo", "Pedra", "PosteLuz" };
        // Side and distance alternate: x = ±3·((i + 1) / 2) in integer division, so i = 0, 1, 2, 3
        // give 0, -3, 3, -6 and i = 10 gives 15; each prop is named and tagged alike.
        for (int i = 0; i < etiquetas.Length; i++)
            Objeto(etiquetas[i], null, (i % 2 == 0 ? 1 : -1) * 3 * ((i + 1) / 2), 0, 70, etiquetas[i]).AddComponent<MeshCollider>();
        Objeto("Quebraveis", null, 0, 0, 0).AddComponent<Quebravel>().physicMaterial = new PhysicMaterial();

        Objeto("Arbusto", null, -30, 0, 0, "SemColisao").AddComponent<BoxCollider>();
        Objeto("Placa", null, -30, 0, 10, "ColisaoTrigger").AddComponent<BoxCollider>();
        Objeto("Cenario", null, 0, 0, 0).AddComponent<SemColisao>();

        Objeto("Sombra", null, 0, 0, 0).AddComponent<ShadowProjector>().target = prisma.transform;

        // The camera path: a ring of six points around the track, a pair of vertices each.
        var caminho = Objeto("Caminho", null, 0, 10, 20);
        var malha = new Mesh { name = "Caminho" };
        // i / 2 divides as integers, so vertices pair up at angle k·60° for k = 0 to 5 on a radius
        // of 30, the even one 1 to the left in x and the odd one 1 to the right; i = 2 and 3 give
        // x ≈ 24.98 and 26.98 at z = 15.
        malha.vertices = Enumerable.Range(0, 12).Select(i => new Vector3(30 * Mathf.Sin(i / 2 * Mathf.PI / 3) + (i % 2 == 0 ? -1 : 1), 0, 30 * (float)System.Math.Cos(i / 2 * Mathf.PI / 3))).ToArray();
        malha.normals = Enumerable.Repeat(Vector3.up, 12).ToArray();
        caminho.AddComponent<MeshFilter>().sharedMesh = malha;
        var voo = Objeto("Camera Caminho", null, 0, 0, 0);
        voo.AddComponent<UnityEngine.Camera>();
        var segue = voo.AddComponent<PathFollow>();
        segue.path = caminho;
        segue.loop = true;
        segue.rotationData = "";
        segue.zoomData = "";
    }

    /// <summary>
    /// Parenting comes before the local position so that x, y and z are offsets from the parent;
    /// the other way round, Unity keeps the world position on reparenting and they would act as
    /// world coordinates.
    /// </summary>
    static GameObject Objeto(string nome, GameObject pai, float x, float y, float z, string etiqueta = "Untagged")
    {
        var o = new GameObject(nome) { tag = etiqueta };
        if (pai != null) o.transform.parent = pai.transform;
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    static Transform Roda(string nome, GameObject carro, float x, float z)
    {
        var roda = Objeto(nome, carro, x, 0, z);
        roda.AddComponent<Wheel>();
        Objeto("Wheel", Objeto("Graphic", roda, 0, 0, 0), 0, 0, 0).AddComponent<Renderer>();
        return roda.transform;
    }

    static void Checkpoint(GameObject pista, string nome, int indice, float z, bool chegada)
    {
        var c = Caixa(nome, 0, z, new Vector3(16, 4, 1), true);
        c.transform.parent = pista.transform;
        var checkpoint = c.AddComponent<Checkpoint>();
        checkpoint.index = indice;
        checkpoint.finishLine = chegada;
    }

    static GameObject Caixa(string nome, float x, float z, Vector3 tamanho, bool gatilho)
    {
        var o = Objeto(nome, null, x, 0, z);
        var colisor = o.AddComponent<BoxCollider>();
        colisor.size = tamanho;
        colisor.isTrigger = gatilho;
        return o;
    }
}
