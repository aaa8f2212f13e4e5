/*
 * Moves the pirate to the other side of the mast on each tap, and handles coin pickups and death.
 * GameController enables it after the intro tween. Hitting an Obstacle calls Die once and lets the
 * body fall; touching a Coin removes it and adds a coin.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PirateController : MonoBehaviour
{
    Rigidbody2D rb;
    SpriteRenderer sRenderer;
    BoxCollider2D bCollider2D;

    public AudioClip side;
    public AudioClip die;
    AudioSource aSource;

    bool dead;

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        sRenderer = GetComponent<SpriteRenderer>();
        bCollider2D = GetComponent<BoxCollider2D>();
        aSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if (!dead)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Taps on UI elements are ignored, so pressing a button does not move the pirate.
                if (EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }

                // The facing depends on the side being left: from x 1.2 the pirate jumps to -1.2
                // with flipX false. The collider offset is negated on every tap to follow the
                // mirrored sprite.
                if (transform.position.x >= 0)
                {
                    sRenderer.flipX = false;
                    bCollider2D.offset = new Vector2(-bCollider2D.offset.x, bCollider2D.offset.y);
                }
                else
                {
                    sRenderer.flipX = true;
                    bCollider2D.offset = new Vector2(-bCollider2D.offset.x, bCollider2D.offset.y);
                }

                aSource.PlayOneShot(side);
                transform.position = new Vector2(-transform.position.x, transform.position.y);
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.tag == "Obstacle")
        {
            if (!dead)
            {
                // The dead flag makes later hits and taps do nothing, so Die runs only once.
                dead = true;
                // With its collider removed, the falling body touches no more obstacles or coins.
                Destroy(GetComponent<BoxCollider2D>());
                GetComponent<Animator>().enabled = false;
                GameController.Instance.Die();
                // A dynamic body with gravity scale 3 drops the pirate off the mast.
                rb.bodyType = RigidbodyType2D.Dynamic;
                rb.gravityScale = 3;
                aSource.PlayOneShot(die);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Coin")
        {
            // The coin object is destroyed and GameController adds one coin in memory.
            Destroy(collision.gameObject);
            GameController.Instance.UpdateCoin();
        }
    }
}
