/*
 * Prints multi-line text to a named Windows printer in 8-point Courier New, with a
 * contactless-payment bitmap from the resources drawn inline. The first method replaces the first
 * "contactless" word in a line with the image. The V2 method replaces every logo tag with the
 * image and makes each line as tall as its tallest element. Both draw from a fixed origin at (10,
 * 60) inside one PrintPage handler and never set HasMorePages, so output is a single page. Both
 * return (true, null) on success, or (false, exception) instead of throwing.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using JaldaZo.FenviNex.Sage.Enums;

namespace JaldaZo.FenviNex.Sage.Utilities
{
    public static class PrinterHelper
    {
        private const string ConstFont = "Courier New";
        private const int ConstSize = 8;
        /// <summary>
        /// Matched after ToLower, so any casing triggers the image, and the word itself is not
        /// printed.
        /// </summary>
        private const string _ContactlessWord = "contactless";
        /// <summary>
        /// Public so callers can embed it in receipt text; V2 matches it ignoring case.
        /// </summary>
        public const string _ContactlessLogoTag = "{ctls_logo}";

        public static Tuple<bool, Exception> PrintTextUsingWindowsPrinting(string printerName, string textToPrint, bool addContactlessImage = true)
        {
            // Stays (true, null) unless the catch replaces it with (false, exception).
            var status = new Tuple<bool, Exception>(true, null);
            try
            {
                var printDocument = new PrintDocument
                {
                    PrinterSettings = { PrinterName = printerName }
                };

                var contactlessLogoImage = Properties.Resources.contactless_payment;

                // Runs during Print(); everything below is drawn on one page, and lines past the
                // bottom edge are not printed.
                printDocument.PrintPage += (sender, e) =>
                {
                    var printFont = new Font(ConstFont, ConstSize);
                    var printBrush = Brushes.Black;

                    var xPos = 10;
                    var yPos = 60f;

                    // A null text gives no lines, so the handler returns early and an empty page
                    // is still printed.
                    var lines = textToPrint?.Split(new[] { Environment.NewLine },
                        StringSplitOptions.None);

                    if (lines == null)
                        return;

                    foreach (var singleLine in lines)
                    {
                        bool printEntireLine = true;

                        // Example: "Pay contactless now" draws "Pay " at x=10, the logo right
                        // after its measured width, then " now" after the logo. Only the first
                        // occurrence is replaced; later ones print as text. With
                        // addContactlessImage false, the whole line prints unchanged.
                        if (singleLine.ToLower().Contains(_ContactlessWord) && addContactlessImage)
                        {
                            printEntireLine = false;
                            var truncatedStart = singleLine.Substring(0,
                                    singleLine.ToLower().IndexOf(_ContactlessWord));
                            var truncatedEnd = singleLine.Substring(
                                singleLine.ToLower().IndexOf(_ContactlessWord) +
                                _ContactlessWord.Length);

                            e.Graphics.DrawString(truncatedStart, printFont, printBrush, xPos, yPos);

                            var newPosition = xPos + e.Graphics.MeasureString(truncatedStart, printFont).Width;

                            e.Graphics.DrawImage(
                                contactlessLogoImage,
                                newPosition,
                                yPos);

                            e.Graphics.DrawString(truncatedEnd, printFont, printBrush,
                                newPosition +
                                contactlessLogoImage.Width,
                                yPos);

                            // A logo line advances by the image height only, not the font height.
                            yPos += contactlessLogoImage.Height;
                        }

                        if (printEntireLine)
                        {
                            e.Graphics.DrawString(singleLine, printFont, printBrush, xPos, yPos);
                            yPos += printFont.GetHeight(e.Graphics);
                        }
                    }
                };
                printDocument.Print();
            }
            catch (Exception exception)
            {
                status = Tuple.Create(false, exception);
            }

            return status;
        }

        public static Tuple<bool, Exception> PrintTextUsingWindowsPrintingV2(string printerName, string textToPrint, bool addContactlessImage = true)
        {
            var status = new Tuple<bool, Exception>(true, null);
            try
            {
                using (var printDocument = new PrintDocument())
                {
                    // StandardPrintController prints without the default progress dialog.
                    printDocument.PrintController = new StandardPrintController();
                    printDocument.PrinterSettings.PrinterName = printerName;

                    Bitmap contactlessLogoImage = Properties.Resources.contactless_payment;

                    printDocument.PrintPage += (sender, e) =>
                    {
                        using (var printFont = new Font(ConstFont, ConstSize))
                        {
                            Brush printBrush = Brushes.Black;

                            float xPos = 10;
                            var yPos = 60f;

                            // The "<pctl_logo>" alias is rewritten to the standard tag before
                            // splitting, so both spellings produce the logo. This Replace is
                            // case-sensitive, while the later tag search is not. A null text
                            // becomes one empty line.
                            var lines = (textToPrint ?? string.Empty).Replace("<pctl_logo>", _ContactlessLogoTag)
                                .Split(new[] { Environment.NewLine }, StringSplitOptions.None);

                            for (var i = 0; i < lines.Length; i++)
                            {
                                var singleLine = lines[i] ?? string.Empty;
                                float lineStartX = xPos; // publikálásra kerülő sor x irányú kezdőértéke
                                // Starts at the font height and is raised to the image height
                                // whenever a logo is drawn, so every line, even an empty one,
                                // advances at least one text line.
                                float lineHeight = printFont.GetHeight(e.Graphics); // a sor leginkább magasodó elemének magassága

                                // sor feldarabolása
                                var idx = 0;
                                // idx walks through the line: each pass draws the text before the
                                // next tag, then the logo, then skips past the tag. Example: for
                                // "A{ctls_logo}B" the tag is found at 1, "A" is drawn, then the
                                // logo, idx becomes 12, and the next pass finds no tag and draws
                                // "B".
                                while (idx < singleLine.Length)
                                {
                                    var imgStartIndex = singleLine.IndexOf(_ContactlessLogoTag, idx, StringComparison.OrdinalIgnoreCase);
                                    // With no tag left, images disabled or no bitmap, the rest of
                                    // the line, including any tags, prints as literal text and the
                                    // loop ends.
                                    if (imgStartIndex == -1 || !addContactlessImage || contactlessLogoImage == null)
                                    {
                                        var remainingText = singleLine.Substring(idx);
                                        if (remainingText.Length > 0)
                                        {
                                            e.Graphics.DrawString(remainingText, printFont, printBrush, lineStartX, yPos);
                                        }
                                        break;
                                    }

                                    if (imgStartIndex > idx)
                                    {
                                        var pretext = singleLine.Substring(idx, imgStartIndex - idx);
                                        e.Graphics.DrawString(pretext, printFont, printBrush, lineStartX, yPos);
                                        // The measured width moves the logo and any following text
                                        // to the right of the text just drawn.
                                        lineStartX += e.Graphics.MeasureString(pretext, printFont).Width;
                                    }

                                    e.Graphics.DrawImage(contactlessLogoImage, lineStartX, yPos);

                                    lineHeight = Math.Max(lineHeight, contactlessLogoImage.Height);
                                    lineStartX += contactlessLogoImage.Width;
                                    idx = imgStartIndex + _ContactlessLogoTag.Length;
                                }

                                yPos += lineHeight;
                            }
                        }
                    };
                    printDocument.Print();
                    // Disposed only after Print returns, because the PrintPage handler draws this
                    // bitmap during Print.
                    contactlessLogoImage?.Dispose();
                }
            }
            catch (Exception exception)
            {
                status = Tuple.Create(false, exception);
            }

            return status;
        }
    }
}
