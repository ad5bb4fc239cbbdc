using game;
using UnityEngine;
using UnityEngine.UI;

namespace CarGame
{
	public class StarScore : MonoBehaviour
	{
		public int NeedToGold;
		
		private int curentScore = 0;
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
			curentScore += delta;
			if (curentScore < 0)
			{
				curentScore = 0;
			}

			SilverStar.fillAmount = NeedToSilver > 0 ? (float) curentScore / NeedToSilver : 1f;
			GoldStar.fillAmount = (float)(curentScore - NeedToSilver) / deltaSilverGold;
			
			Count.text = curentScore.ToString();
		}

		public int getCurentResult()
		{
			if (NeedToGold <= curentScore)
				return 2;
			
			if (NeedToSilver <= curentScore)
				return 1;
			
			return 0;
		}
	}
}
