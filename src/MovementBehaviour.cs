/*
 * Drives a physics character from the keyboard. Update only reads keys into fields and refreshes
 * the Animator. FixedUpdate consumes those fields in order: ground check, horizontal velocity
 * steered toward the input target, then jump and extra fall gravity. The jump request is a flag
 * raised in Update and cleared in FixedUpdate, so a press between physics steps is kept, and the
 * grounded state that allows it comes from the previous physics step.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Rigidbody))]
public class MovementBehaviour : MonoBehaviour
{
    [Header("Paramètres de Déplacement")]
    [SerializeField] private float maxSpeedWalk = 4f;
    [SerializeField] private float maxSpeedRun = 8f;
    
    [Header("Inertie et Contrôle")]
    [SerializeField] private float acceleration = 25f;    
    [SerializeField] private float deceleration = 20f;    
    [SerializeField, Range(0f, 1f)] private float controleEnLair = 0.5f; 

    [Header("Saut et Physique")]
    [SerializeField] private float jumpHeight = 1.5f;
    [SerializeField] private float multiplicateurChute = 2.5f;
    [SerializeField] private Transform groundCheck;
    [SerializeField] private float groundCheckRadius = 0.2f;
    [SerializeField] private LayerMask groundLayer;

    [Header("Références (Requises)")]
    [SerializeField] private Animator animator; // La référence vers l'Animator

    // Privées
    private Rigidbody rb;
    private Vector2 mouvementInput;
    private bool auSol;
    private bool demandeSaut;
    private bool estEnTrainDeCourir; 
    
    // Variables de cache pour les animations
    private int animSpeedHash;
    private int animGroundedHash;
    private int animJumpHash;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Stops collisions from tipping the body over.
        rb.freezeRotation = true; 
        rb.useGravity = true;     
        
        if (animator != null)
        {
            // Hashes are computed once to avoid string lookups each frame; without an Animator
            // they stay 0 and are never read.
            animSpeedHash = Animator.StringToHash("Vitesse");
            animGroundedHash = Animator.StringToHash("AuSol");
            animJumpHash = Animator.StringToHash("Saut");
        }
        
        Cursor.lockState = CursorLockMode.Locked;
    }

    void Update()
    {
        if (Keyboard.current != null)
        {
            float moveX = 0;
            float moveY = 0; 

            // S is checked after W/Z/Up, so holding both gives -1 rather than cancelling; D
            // likewise wins over A/Q/Left.
            if (Keyboard.current.wKey.isPressed || Keyboard.current.zKey.isPressed || Keyboard.current.upArrowKey.isPressed) moveY = 1f;
            if (Keyboard.current.sKey.isPressed || Keyboard.current.downArrowKey.isPressed) moveY = -1f;

            if (Keyboard.current.aKey.isPressed || Keyboard.current.qKey.isPressed || Keyboard.current.leftArrowKey.isPressed) moveX = -1f;
            if (Keyboard.current.dKey.isPressed || Keyboard.current.rightArrowKey.isPressed) moveX = 1f;

            // Normalizing keeps diagonals at the same speed: (1, 1) becomes about (0.71, 0.71).
            mouvementInput = new Vector2(moveX, moveY).normalized;
            estEnTrainDeCourir = Keyboard.current.leftShiftKey.isPressed;

            if (Keyboard.current.spaceKey.wasPressedThisFrame && auSol)
            {
                demandeSaut = true;
            }
        }

        // On envoie les données visuelles en continu
        MettreAJourAnimations();
    }

    void FixedUpdate()
    {
        VerifierSol();
        AppliquerMouvement();
        AppliquerSautEtGravite(); 
    }

    private void VerifierSol()
    {
        // True when any collider on groundLayer overlaps the sphere; with an empty mask nothing
        // counts as ground and jumps are refused.
        auSol = Physics.CheckSphere(groundCheck.position, groundCheckRadius, groundLayer);
    }

    private void AppliquerMouvement()
    {
        float vitesseCible = estEnTrainDeCourir ? maxSpeedRun : maxSpeedWalk;
        Vector3 directionCible = transform.right * mouvementInput.x + transform.forward * mouvementInput.y;
        Vector3 vitesseCibleXZ = directionCible * vitesseCible;

        Vector3 vitesseActuelle = new Vector3(rb.linearVelocity.x, 0, rb.linearVelocity.z);
        // Any key held uses acceleration and none uses deceleration; in the air controleEnLair
        // scales the rate, so 0.5 halves it.
        float taux = mouvementInput.magnitude > 0 ? acceleration : deceleration;
        
        if (!auSol) taux *= controleEnLair;

        // The horizontal velocity moves by at most rate × step time: 25 with a 0.02 s step gives
        // 0.5 m/s, so walking speed 4 is reached from rest in 8 steps.
        Vector3 vitesseLisse = Vector3.MoveTowards(vitesseActuelle, vitesseCibleXZ, taux * Time.fixedDeltaTime);
        rb.linearVelocity = new Vector3(vitesseLisse.x, rb.linearVelocity.y, vitesseLisse.z);
    }

    private void AppliquerSautEtGravite()
    {
        if (demandeSaut)
        {
            // Clearing vertical speed first gives the same jump height even while moving down.
            rb.linearVelocity = new Vector3(rb.linearVelocity.x, 0, rb.linearVelocity.z);
            // From v = sqrt(2gh), height 1.5 with gravity -9.81 gives about 5.42 m/s, applied as a
            // velocity change so mass does not matter.
            float forceSaut = Mathf.Sqrt(jumpHeight * -2f * Physics.gravity.y);
            rb.AddForce(Vector3.up * forceSaut, ForceMode.VelocityChange);
            
            // On déclenche l'animation de saut (qui est un "Trigger" dans Unity, pas un booléen)
            if (animator != null) animator.SetTrigger(animJumpHash);
            
            demandeSaut = false;
        }

        if (rb.linearVelocity.y < 0)
        {
            // While falling, this adds (multiplicateurChute - 1) times gravity, scaled by mass
            // because the default force mode divides by it, so with 2.5 the fall accelerates at
            // 2.5 times gravity.
            rb.AddForce(Vector3.up * Physics.gravity.y * (multiplicateurChute - 1f) * rb.mass);
        }
    }

    // La fonction qui gère la transition entre Idle, Run et Saut
    private void MettreAJourAnimations()
    {
        if (animator == null) return;

        // On calcule la vitesse réelle du joueur uniquement sur le plan horizontal (X et Z)
        Vector3 velociteHorizontale = new Vector3(rb.linearVelocity.x, 0, rb.linearVelocity.z);
        float vitesseActuelle = velociteHorizontale.magnitude;

        // On envoie la vitesse (donne 0 quand il est immobile, et e.g. 4 ou 8 s'il court)
        animator.SetFloat(animSpeedHash, vitesseActuelle, 0.1f, Time.deltaTime);
        
        // On envoie l'état au sol (Vrai ou Faux)
        animator.SetBool(animGroundedHash, auSol);
    }

    void OnDrawGizmosSelected()
    {
        if (groundCheck != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(groundCheck.position, groundCheckRadius);
        }
    }
}
