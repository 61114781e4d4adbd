namespace DravoVik.Core
{
    public interface ITorqueable
    {
        void ApplyTorque(float torque);
    }
}
