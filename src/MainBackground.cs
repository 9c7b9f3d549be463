/*
 * Fills a text with 10,000 random digits and refreshes it once per second of scaled time for as
 * long as the object is active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainBackground : MonoBehaviour
{
    public Text randomNumberText;

    void Start()
    {
        StartCoroutine(UpdateRandomNumbers());
    }

    IEnumerator UpdateRandomNumbers()
    {
        while (true)
        {
            randomNumberText.text = GenerateRandomNumbers(10000);

            yield return new WaitForSeconds(1);
        }
    }

    string GenerateRandomNumbers(int length)
    {
        System.Text.StringBuilder numbers = new System.Text.StringBuilder();
        for (int i = 0; i < length; i++)
        {
            numbers.Append(Random.Range(0, 10));
        }
        return numbers.ToString();
    }
}
