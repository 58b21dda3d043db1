/*
 * Moves a panel up and down as the user drags by rewriting its top margin, keeping it between 0
 * and FrameworkModel.ISILockY. On release, a panel whose margin is less than the lock value is
 * snapped to the top. The snap is a Handler-driven loop in HandleSlideUp that lowers the margin 50
 * pixels per step until it reaches 0, then shows the close button and hides the scroll image. The
 * dragging and startoffset fields carry state from Down to the Move events that follow.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using EldaVio.Framework;
using MobileFramework;

namespace EldaVio.Activities
{
    /// <summary>
    /// ISI drag handler.  Lets the user drag the ISI panel vertically and snaps it to the top
    /// when it is released above the lock position.
    /// </summary>
    class ISIDragButtonHandler : Java.Lang.Object, View.IOnTouchListener
    {
        /// <summary>
        /// The dragged panel; its LayoutParameters must be RelativeLayout.LayoutParams, because
        /// OnTouch and SnapISIToTop cast them.
        /// </summary>
        View _view;
        View _closebtn;
        View _scrollimg;
        Context _context;
        bool dragging = false;
        /// <summary>
        /// Touch Y recorded at Down, relative to the touched view; every Move is compared with this
        /// value and not with the previous Move.
        /// </summary>
        int startoffset;
        Handler ISIDragHandler;
        /// <summary>
        /// Working top margin for the snap loop, lowered by 50 on each step.
        /// </summary>
        int isitop;
        bool eventConsumed = true;

        public ISIDragButtonHandler (View view, View closebtn, View scrollimg, Context context)
        {
            this._view = view;
            this._closebtn = closebtn;
            this._scrollimg = scrollimg;
            this._context = context;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            switch(e.ActionMasked)
            {
                case MotionEventActions.Down:
                    dragging = true;
                    startoffset = (int)e.GetY();
                    // Down and Up return false, so the touched view's own touch handling still
                    // gets them; Move and all other actions return true.
                    eventConsumed = false;
                    break;

                case MotionEventActions.Up:
                    dragging = false;
                    startoffset = 0;
                    eventConsumed = false;

                    // Move clamps the margin to ISILockY, so a release with the panel held at the
                    // lock value does not snap.
                    if (((RelativeLayout.LayoutParams)_view.LayoutParameters).TopMargin < FrameworkModel.ISILockY)
                    {
                        SnapISIToTop();
                    }
                    break;

                case MotionEventActions.Move:
                    if(dragging)
                    {
                        int newoffset = (int)e.GetY();
                        // Example: Down at y 100 and Move at y 80 give diff 20, so the top margin
                        // drops by 20 and the panel follows the finger upward.
                        int diff = startoffset - newoffset;
                        // The new params copy only the width and height, so any other margins or
                        // layout rules on the panel are dropped.
                        var lp = new RelativeLayout.LayoutParams(new ViewGroup.MarginLayoutParams(_view.LayoutParameters.Width, _view.LayoutParameters.Height));
                        int top = ((RelativeLayout.LayoutParams)_view.LayoutParameters).TopMargin - diff;

                        //set a max-drag (so you don't lose the handle on the screen - allow some wiggle room so your dragend event still fires)
                        if (top > FrameworkModel.ISILockY)
                        {
                            // Example: with a margin of 30 and diff 50, top is -20 and is clamped
                            // to 0 by the branch below.
                            top = FrameworkModel.ISILockY;
                        } 
                        else if (top < 0)
                        {
                            top = 0;
                        }

                        lp.SetMargins(0, top, 0, 0);
                        _view.LayoutParameters = lp;
                    }
                    eventConsumed = true;
                    break;

                default:
                    eventConsumed = true;
                    break;
            }

            return eventConsumed;
        }   

        public void SnapISIToTop()
        {
            isitop = ((RelativeLayout.LayoutParams)_view.LayoutParameters).TopMargin;
            // The new Handler posts to the looper of the calling thread, so each step of
            // HandleSlideUp runs there.
            ISIDragHandler = new Handler();
            ISIDragHandler.Post(HandleSlideUp);
        }

        /// <summary>
        /// Animated version of the drag.
        /// </summary>
        private void HandleSlideUp()
        {
            

            // Guards against a negative starting margin, so the first step never sets a negative
            // top.
            if (isitop < 0)
            {
                isitop = 0;
            }

            var lp = new RelativeLayout.LayoutParams(_view.LayoutParameters.Width, _view.LayoutParameters.Height);
            lp.SetMargins(0, isitop, 0, 0);
            _view.LayoutParameters = lp;

            //move the position up
            isitop = isitop - 50;

            if (isitop > 0)
            {
                //repost for the animation
                ISIDragHandler.PostDelayed(HandleSlideUp, 0);
            }
            else
            {
                //readjust to final-final resting point of the ISI docking panel
                lp.SetMargins(0, 0, 0, 0);
                _view.LayoutParameters = lp;

                // These final visibilities match the state Frame.OpenISI sets when the drawer
                // opens.
                _closebtn.Visibility = ViewStates.Visible;
                _scrollimg.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Does the same final placement as the end of HandleSlideUp: top margin 0, close button
        /// shown, scroll image hidden.
        /// </summary>
        private void aniCloseISI_AnimationEnd(object sender, Android.Views.Animations.Animation.AnimationEndEventArgs e)
        {
             // Final placement
            var lp = new RelativeLayout.LayoutParams(new ViewGroup.MarginLayoutParams(_view.LayoutParameters.Width, _view.LayoutParameters.Height));
            lp.SetMargins(0, 0, 0, 0); //reset top margin
            _view.LayoutParameters = lp;

            _closebtn.Visibility = ViewStates.Visible;
            _scrollimg.Visibility = ViewStates.Invisible;
        }
    }
}
