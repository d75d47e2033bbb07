/*
 * Keeps the run's state and its transitions: StartGame hides the start panel, clears the score and
 * coins and spawns one clone of each enemy prefab, with health from the saved level. DieEnemy
 * drops a coin for each tracked enemy that dies, and the last one raises the saved level and ends
 * the run. PauseEnemies and Refresh freeze the tracked enemies and start them falling again, and
 * OpenLottery, a second after OpenLotteryLater, shows the wheel when a token is held and otherwise
 * ends the run. EndRun adds the run's coins to the stored total and reloads the scene; score and
 * lotteryTickets are static and so outlive that reload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static int score;
    public static int lotteryTickets;
    public int coins;
    public bool Game;
    public GameObject startPanel;
    public GameObject refreshPanel;
    public GameObject lotteryPanel;
    public Player player;
    public GameObject[] enemyPrefabs;
    public GameObject coinPrefab;
    public GameObject blastPrefab;
    public Text scoreText;
    public Text coinsText;
    List<GameObject> enemies = new List<GameObject>();

    void Update()
    {
        // The labels are refreshed only once StartGame has set Game, so the start screen keeps
        // whatever they held.
        if (Game)
        {
            scoreText.text = score.ToString();
            coinsText.text = coins.ToString();
        }
    }

    public void StartGame()
    {
        startPanel.SetActive(false);
        score = 0;
        coins = 0;
        player.BulletsGenerate();
        // Each enemy starts at full health for the level, level x 5, as Enemy.ChangeColor reckons it.
        int level = PlayerPrefs.GetInt("level", 1);
        foreach (GameObject prefab in enemyPrefabs)
        {
            GameObject enemy = Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
            enemy.GetComponent<Enemy>().maxhealth = level * 5;
            enemies.Add(enemy);
        }
        Game = true;
    }

    public void DieEnemy(GameObject enemy)
    {
        // Remove gives false for an enemy not in the list, so a second report of the same enemy
        // drops no second coin and cannot end the run twice.
        if (!enemies.Remove(enemy))
            return;
        Instantiate(coinPrefab, enemy.transform.position, Quaternion.identity);
        if (enemies.Count == 0)
        {
            // A clear at level 3 saves level 4, so the next StartGame gives every enemy 20 health.
            PlayerPrefs.SetInt("level", PlayerPrefs.GetInt("level", 1) + 1);
            EndRun();
        }
    }

    public void PauseEnemies()
    {
        foreach (GameObject enemy in enemies)
        {
            enemy.GetComponent<Enemy>().enabled = false;
            Rigidbody2D rb = enemy.GetComponent<Rigidbody2D>();
            rb.velocity = Vector2.zero;
            rb.gravityScale = 0;
        }
    }

    public void OpenLotteryLater()
    {
        StartCoroutine("OpenLottery");
    }
    IEnumerator OpenLottery()
    {
        yield return new WaitForSeconds(1f);
        // The token count is only read here, not reduced.
        if (lotteryTickets >= 1)
        {
            lotteryPanel.SetActive(true);
        }
        else
        {
            EnemyHit();
        }
    }

    public void Refresh()
    {
        refreshPanel.SetActive(false);
        lotteryPanel.SetActive(false);
        foreach (GameObject enemy in enemies)
        {
            enemy.GetComponent<Enemy>().enabled = true;
            // Gravity comes back as a fresh random value from 0.4 to 0.55, not the value it had
            // before the pause.
            enemy.GetComponent<Rigidbody2D>().gravityScale = Random.Range(0.4f, 0.55f);
        }
        GameObject blast = Instantiate(blastPrefab, player.transform.position, Quaternion.identity);
        Destroy(blast, 0.5f);
    }

    public void EnemyHit()
    {
        EndRun();
    }
    void EndRun()
    {
        // The run's coins join the stored total only here; the reload then rebuilds the scene and
        // coins starts again at 0.
        PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin", 0) + coins);
        SceneManager.LoadScene(0);
    }
}
