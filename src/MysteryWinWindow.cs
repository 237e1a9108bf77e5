/*
 * Win window that uses WinLoseWindow's panel and rune handling unchanged.
 */
using UnityEngine;

public class MysteryWinWindow : WinLoseWindow {

}
