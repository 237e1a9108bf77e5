using UnityEngine;

namespace MysteryMatch
{
    /// <summary>
    /// One cell of the board: holds the piece on it, shows the highlight and the hint-mode fade,
    /// and turns mouse presses, drags and releases on its collider into board input.
    /// </summary>
    public class BoardTile : MonoBehaviour
    {
        /// <summary>
        /// Background sprite of the tile (optional).
        /// </summary>
        public SpriteRenderer TileSprite;

        /// <summary>
        /// Sprite shown, tinted, while the tile is highlighted (optional).
        /// </summary>
        public SpriteRenderer HighlightSprite;

        /// <summary>
        /// The level's data for this cell, set when the probability field is built; null for a
        /// cell the level does not list.
        /// </summary>
        [HideInInspector]
        public MysteryGeneral.TileData tileData;

        // Colours used by SetFadeOff: normal, and dimmed for hint mode.
        protected static Color mFadeOffColor = Color.white;
        protected static Color mFadeOnColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        protected LevelBoard mBoard;
        protected int mX = -1;
        protected int mY = -1;
        protected GamePiece mCurPiece;
        protected Collider2D mCollider;

        public int X
        {
            get { return mX; }
        }

        public int Y
        {
            get { return mY; }
        }

        public GamePiece CurPiece
        {
            get { return mCurPiece; }
        }

        /// <summary>
        /// True when the piece on the tile carries a blocker.
        /// </summary>
        public bool IsBlocked
        {
            get { return mCurPiece != null && mCurPiece.IsBlocked; }
        }

        /// <summary>
        /// Sets the dimmed hint-mode colour from a grey level 0..255 (config HintModeInvisColorValue).
        /// </summary>
        public static void InitHintFadeColors(int invisColorValue)
        {
            float value = Mathf.Clamp(invisColorValue, 0, 255) / 255f;
            mFadeOnColor = new Color(value, value, value, 1f);
            mFadeOffColor = Color.white;
        }

        /// <summary>
        /// Binds the tile to its board and cell and resets a pooled tile: no piece, no level data,
        /// no highlight or fade.
        /// </summary>
        public void Init(LevelBoard board, int x, int y)
        {
            mBoard = board;
            mX = x;
            mY = y;
            mCurPiece = null;
            tileData = null;
            mCollider = GetComponent<Collider2D>();

            HighlightTileOff();
            SetFadeOff(true);
        }

        /// <summary>
        /// Puts the piece on this tile at (X, Y + falseYOffset) and starts its fall to the tile. A
        /// piece that is already moving only gets placed; its running move is kept.
        /// </summary>
        public void AssignPiece(GamePiece piece, float falseYOffset, float moveTime, float startDelay)
        {
            mCurPiece = piece;
            if (piece == null)
            {
                return;
            }

            piece.Tile = this;
            piece.transform.position = new Vector3(mX, mY + falseYOffset, 0f);
            piece.StartMove(moveTime, startDelay);
        }

        /// <summary>
        /// Links the piece and this tile without moving the piece. The piece's previous tile is
        /// left as it is.
        /// </summary>
        public void AssignPieceDontMove(GamePiece piece)
        {
            mCurPiece = piece;
            if (piece != null)
            {
                piece.Tile = this;
            }
        }

        /// <summary>
        /// Empties the tile and returns the piece that was on it (or null). The piece loses its
        /// tile unless it is already booked on another one.
        /// </summary>
        public GamePiece ClearPiece()
        {
            GamePiece piece = mCurPiece;
            mCurPiece = null;

            if (piece != null && piece.Tile == this)
            {
                piece.Tile = null;
            }
            return piece;
        }

        /// <summary>
        /// Turns the tile's input collider on or off.
        /// </summary>
        public void SetColliderEnabled(bool enabled)
        {
            if (mCollider == null)
            {
                mCollider = GetComponent<Collider2D>();
            }
            if (mCollider != null)
            {
                mCollider.enabled = enabled;
            }
        }

        public void HighlightTileOn(Color color)
        {
            if (HighlightSprite != null)
            {
                HighlightSprite.color = color;
                HighlightSprite.gameObject.SetActive(true);
            }
        }

        public void HighlightTileOff()
        {
            if (HighlightSprite != null)
            {
                HighlightSprite.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// True shows the tile and its piece normally; false dims both (hint mode).
        /// </summary>
        public void SetFadeOff(bool fadeOff)
        {
            Color color = fadeOff ? mFadeOffColor : mFadeOnColor;
            if (TileSprite != null)
            {
                TileSprite.color = color;
            }
            if (mCurPiece != null)
            {
                mCurPiece.SetSpritesColor(color);
            }
        }

        protected bool IsInputAccepted()
        {
            return mBoard != null;
        }

        protected bool IsHintModeActive()
        {
            return mBoard != null && mBoard.LevelBoardScreen != null && mBoard.LevelBoardScreen.HintModeActive;
        }

        /// <summary>
        /// Press on the tile: it becomes the board's clicked tile.
        /// </summary>
        void OnMouseDown()
        {
            if (!IsInputAccepted())
            {
                return;
            }
            mBoard.ClickTile(this);
        }

        /// <summary>
        /// The pointer reaches the tile: shows the colour hint in hint mode, and drags the pressed
        /// piece here (the board swaps when this tile is next to the pressed one).
        /// </summary>
        void OnMouseEnter()
        {
            if (!IsInputAccepted())
            {
                return;
            }
            if (IsHintModeActive())
            {
                mBoard.OnTileHintMouseOver(this);
            }
            mBoard.DragToTile(this);
        }

        /// <summary>
        /// The pointer leaves the tile: the colour hint is cleared.
        /// </summary>
        void OnMouseExit()
        {
            if (IsHintModeActive())
            {
                mBoard.OnTileHintMouseOver(null);
            }
        }

        /// <summary>
        /// Release: a press with no drag clicks the piece; the board's press state is reset.
        /// </summary>
        void OnMouseUp()
        {
            if (mBoard == null)
            {
                return;
            }
            mBoard.ReleaseTile();
        }
    }
}
