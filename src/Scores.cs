/// <summary>
/// Keeps a running score total from zero; AddScorePoints adds to it.
/// </summary>
public class Scores : Singleton<Scores>
{
    int m_score = 0;
 

    public void Initialize()
    {
    }

    public void AddScorePoints (int points)
    {
        m_score += points;
    }
}
