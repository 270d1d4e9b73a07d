/// <summary>
/// One of the game's systems that GameApp keeps by name: GameApp.Awake runs Init on each, every
/// frame runs Update with the frame time, and OnApplicationQuit runs Quit in reverse order.
/// </summary>
public interface KernelSystem
{
    bool Init();

    void Update(float elapsed);

    void Quit();
}
