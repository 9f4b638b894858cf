/// <summary>
/// Plain holder of five float tuning values for a challenge; the constructor copies its arguments
/// into the public fields in declaration order, and nothing validates or clamps them.
/// </summary>
public class ChallengeStats
{
    public float m_topSpeed;
    public float m_turnAcceleration;
    public float m_jumpAcceleration;
    public float m_turnAssist;
    public float m_jumpAssist;

    public ChallengeStats(float topSpeed, float turnAccel, float jumpAccel, float turnAssist, float jumpAssist)
    {
        m_topSpeed = topSpeed;
        m_turnAcceleration = turnAccel;
        m_jumpAcceleration = jumpAccel;
        m_turnAssist = turnAssist;
        m_jumpAssist = jumpAssist;
    }
}
