/*
 * Tracks a score and fills a silver and a gold star toward thresholds. Silver sits 10 below
 * NeedToGold, clamped at 0, and on easy difficulty both thresholds are zero.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

namespace CarGame
{
	public class StarScore : MonoBehaviour
	{
		public int NeedToGold;
		
		private int currentScore = 0;
		private int deltaSilverGold = 10;
		private int NeedToSilver = 0;

		private Image SilverStar;
		private Image GoldStar;
		private Text Count;
		
		void Awake()
		{
			if (GameController.Instance.Profile.Difficulty == DIFFICULTY_NAMES.EASY)
			{
				NeedToGold = 0;
			}
			
			NeedToSilver = NeedToGold - deltaSilverGold;
			if (NeedToSilver<0)
				NeedToSilver = 0;
		
			SilverStar = transform.Find("silver_star").GetComponent<Image>();
			GoldStar = transform.Find("gold_star").GetComponent<Image>();
			Count = GetComponentInChildren<Text>();
		}

		void Start()
		{
			ChangeScore(0);
		}
		
		public void ChangeScore(int delta)
		{
			currentScore += delta;
			if (currentScore < 0)
			{
				currentScore = 0;
			}

			SilverStar.fillAmount = NeedToSilver > 0 ? (float) currentScore / NeedToSilver : 1f;
			// For example, NeedToGold 25 gives silver 15. A score of 20 fills silver 20/15 and
			// gold (20-15)/10 = 0.5, and Image clamps each fill to 0..1.
			GoldStar.fillAmount = (float)(currentScore - NeedToSilver) / deltaSilverGold;
			
			Count.text = currentScore.ToString();
		}

		public int GetCurrentResult()
		{
			// Returns 2 for gold, 1 for silver and 0 otherwise.
			if (NeedToGold <= currentScore)
				return 2;
			
			if (NeedToSilver <= currentScore)
				return 1;
			
			return 0;
		}
	}
}
