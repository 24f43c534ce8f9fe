/// <summary>
/// Plain data record pairing a floor and an enemy id with a probability value, all set once by the
/// constructor.
/// </summary>
public class EnemyProbability {
  public int floor;

  public int enemyId;
  public int enemyProbability;

  public EnemyProbability(int _floor, int _enemyId, int _enemyProbability) {
    floor = _floor;
    enemyId = _enemyId;
    enemyProbability = _enemyProbability;
  }
}
