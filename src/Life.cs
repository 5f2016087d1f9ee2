// Something with hit points and a side (Hittable).
public interface Life
{
    float HP { get; set; }
    float FullHP { get; set; }
    bool Dead { get; set; }
    Side Side { get; set; }
}
