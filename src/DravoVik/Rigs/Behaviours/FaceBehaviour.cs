/*
 * Chooses a face expression from a serialized list when activated, and on each update applies it
 * to a Face with a timed switch. For the first half of the Face's TransitionDuration it reapplies
 * the face's current expression, during the second half it shows Face.Transition, and after that
 * the chosen expression. Expressions are taken in list order or by a random jump. Deactivate
 * clears the choice, so the next Activate picks again.
 */
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    public class FaceBehaviour : MonoBehaviour, IRigBehaviour, ISerializeFace
    {
        public enum FaceExpressionMode
        {
            Cycle,
            Random
        }

        public void Activate()
        {
            if (Face)
            {
                // An expression that is already set is kept, so calling Activate again without
                // Deactivate only restarts the timer. Without a Face nothing is chosen and the
                // updates do nothing.
                Expression = Expression ?? GetExpressionFromList();
                TimeActivated = UnityEngine.Time.fixedTime;
            }
        }

        public void Deactivate()
        {
            Expression = null;
        }

        public void UpdateBehaviour()
        {
            UpdateFaceExpression();
        }

        public FaceExpression Expression { get; set; }

        public Face Face
        {
            get
            {
                return m_Face;
            }
        }

        private FaceExpression[] Expressions
        {
            get
            {
                return m_Expressions;
            }
        }

        private int ExpressionIndex { get; set; }

        private FaceExpressionMode ExpressionMode
        {
            get
            {
                return m_ExpressionMode;
            }
        }

        private bool IgnoreAudio
        {
            get
            {
                return m_IgnoreAudio;
            }
        }

        /// <summary>
        /// Measured with fixedTime, the same clock used to stamp TimeActivated.
        /// </summary>
        private float TimeSinceActivated
        {
            get
            {
                return (UnityEngine.Time.fixedTime - TimeActivated);
            }
        }

        private float TimeActivated { get; set; }

        private FaceExpression GetExpressionFromList()
        {
            FaceExpression expression = null;
            if (Expressions.Length > 0)
            {
                if (ExpressionMode == FaceExpressionMode.Random)
                {
                    // Random.Range with integers excludes the upper bound, so the index moves
                    // forward by 1 to Length-1 and never repeats the previous pick when there are
                    // two or more expressions. For example, with Length 3 at index 0, adding 2
                    // gives index 2.
                    ExpressionIndex += Random.Range(1, Expressions.Length);
                    ExpressionIndex %= Expressions.Length;
                }
                expression = Expressions[ExpressionIndex];
                // In Cycle mode the current entry is returned and then the index moves on, giving
                // 0, 1, 2, 0 for three expressions.
                if (ExpressionMode == FaceExpressionMode.Cycle)
                {
                    ExpressionIndex++;
                    ExpressionIndex %= Expressions.Length;
                }
            }

            return expression;
        }

        private void UpdateFaceExpression()
        {
            if (Expression)
            {
                FaceExpression expression = Face.Expression;
                // For example, with a duration of 0.4, progress is 0.25 at 0.1 s and the current
                // face is kept, 0.75 at 0.3 s shows Transition, and 1.25 at 0.5 s shows
                // Expression. A progress of exactly 1 still shows Transition.
                float progress = TimeSinceActivated / Face.TransitionDuration;
                if (progress > 1)
                {
                    expression = Expression;
                }
                else if (progress > 0.5f)
                {
                    expression = Face.Transition;
                }

                // The expression is applied on every update, not only when it changes, and
                // IgnoreAudio is passed through to the Face.
                Face.ApplyExpression(expression, IgnoreAudio);
            }
        }

        [Space]
        [SerializeField]
        private Face m_Face;

        [Space]
        [SerializeField]
        private FaceExpressionMode m_ExpressionMode;

        [Space]
        [SerializeField]
        private bool m_IgnoreAudio;

        [Space]
        [SerializeField]
        private FaceExpression[] m_Expressions;
    }
}
