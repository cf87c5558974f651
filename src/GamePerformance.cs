/*
 * Holds a performance level in memory. setLevel writes it to PlayerPrefs only when save is true,
 * and this class never reads the saved value back, so level starts at 0.
 */
using UnityEngine;

public class GamePerformance
{
	public static readonly GamePerformance Instance = new GamePerformance();

	private const string LEVEL_KEY = "game_performance_level";

	private int m_level;

	public int level
	{
		get { return m_level; }
	}

	public void setLevel(int level, bool save)
	{
		m_level = level;
		if (save)
		{
			PlayerPrefs.SetInt(LEVEL_KEY, level);
			PlayerPrefs.Save();
		}
	}
}
