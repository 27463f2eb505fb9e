/*
 * Prints receipts on the printer named by PrinterName through System.Drawing printing, in three
 * shapes: text with embedded images, left-aligned text with an optional QR code, and typed lines
 * of text, image or QR. Each public method builds a fresh PrintDocument and gives PrintPaged a
 * callback, then calls Print. On the first page, that callback fits a font to the page width and
 * turns the content into a flat list of PrintItem rows. PrintPaged stacks those rows top to bottom
 * and splits them across pages, keeping the list and a position counter shared between its print
 * event handlers. Every public method returns without printing when PrinterName is null or empty.
 */
namespace SyvoVel.Integrations.CloudCheckout
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Printing;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using SyvoVel.Integrations.CloudCheckout.WebkassaKZ;
    using SyvoVel.Integrations.Models.ReceiptPrinter;

    using ZXing;
    using ZXing.QrCode;
    using ZXing.QrCode.Internal;

    public static class ReceiptPrinter
    {
        /// <summary>
        /// Static and shared by every call; when it is null or empty the print methods do nothing.
        /// </summary>
        public static string PrinterName;
        /// <summary>
        /// This paper width selects the 8-point starting font; any other width starts at 10 points.
        /// </summary>
        public const int narrowPaperWidthMm = 57;

        /// <summary>
        /// One row on the page: either an image or a line of text drawn at X, after which the next
        /// row starts Height lower. A row with neither only adds vertical space.
        /// </summary>
        private class PrintItem
        {
            public string Text;
            public Font Font;
            public Image Image;
            public float X;
            public float Height;
        }

        /// <summary>
        /// Receipt text may contain placeholders of the form [IMAGE:id]; the text is split on them
        /// and the matching image is drawn between the parts.
        /// </summary>
        public static void PrintPosReceipt(PosReceipt receipt, int paperWidthMm = 80)
        {
            if (string.IsNullOrEmpty(PrinterName))
            {
                return;
            }

            var printDocument = GetPrintDocument("PosDocument");

            PrintPaged(printDocument, e => {
                var items = new List<PrintItem>();
                // Page width in the units the layout uses; the font is sized so the widest line
                // fits it.
                var totalWidth = (int)e.PageSettings.PrintableArea.Width;
                var fontFamily = "Lucida Console";
                var fontSize = paperWidthMm == narrowPaperWidthMm ? 8 : 10;
                var font = new Font(fontFamily, fontSize);
                // The font shrinks until the widest line fits and grows while the text fills less
                // than half the width.
                font = AdjustFontSize(e.Graphics, receipt.Text, font, totalWidth);
                var textSize = e.Graphics.MeasureString(receipt.Text, font);
                // MeasureString reports the widest line, so every line shares this left edge and
                // the block as a whole is centred.
                var leftMargin = (totalWidth - textSize.Width) / 2;
                if (receipt.Images != null && receipt.Images.Count > 0)
                {
                    var delimiters = receipt.Images.Select(x => "[IMAGE:" + x.Id + "]").ToArray();
                    // Splitting with None keeps empty parts, so n placeholders give n+1 parts and
                    // adjacent placeholders still leave a slot for each image.
                    var lines = receipt.Text.Split(delimiters, StringSplitOptions.None);

                    for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
                    {
                        AddTextLines(items, e.Graphics, lines[lineIndex], font, leftMargin);

                        // The image after part i is Images[i], so placeholders are expected in the
                        // same order as the list, and the last part has nothing after it. Example:
                        // 'A[IMAGE:1]B[IMAGE:2]C' gives parts A, B, C, with image 1 after A and
                        // image 2 after B.
                        if (lineIndex < receipt.Images.Count)
                        {
                            // Scaled to the text block's width so it lines up with the centred
                            // text.
                            var img = ResizeImage(Base64ToImage(receipt.Images[lineIndex].Base64), (int)textSize.Width);
                            int x = (totalWidth - img.Width) / 2;
                            items.Add(new PrintItem
                            {
                                Image = img,
                                X = x,
                                Height = img.Height
                            });
                        }
                    }
                }
                else
                {
                    AddTextLines(items, e.Graphics, receipt.Text, font, leftMargin);
                }
                return items;
            });
            printDocument.Print();
        }

        /// <summary>
        /// Text is printed flush left at X = 0; when qr is given, a QR code is centred below it
        /// after a 10-unit gap.
        /// </summary>
        public static void PrintCheckboxReceipt(string text, int paperWidthMm = 80, string qr = null)
        {
            if (string.IsNullOrEmpty(PrinterName))
            {
                return;
            }

            var printDocument = GetPrintDocument("CheckboxDocument");

            PrintPaged(printDocument, e => {
                var items = new List<PrintItem>();
                var totalWidth = (int)e.PageSettings.PrintableArea.Width;
                var fontFamily = "Lucida Console";
                var fontSize = paperWidthMm == narrowPaperWidthMm ? 8 : 10;
                var font = new Font(fontFamily, fontSize);

                font = AdjustFontSize(e.Graphics, text, font, totalWidth);
                AddTextLines(items, e.Graphics, text, font, 0);

                if (!string.IsNullOrEmpty(qr))
                {
                    var qrImg = CreateQrCode(qr);
                    int x = (totalWidth - qrImg.Width) / 2;
                    // Spacer row: no text or image, so it only moves the next row down.
                    items.Add(new PrintItem { Height = 10 });
                    items.Add(new PrintItem
                    {
                        Image = qrImg,
                        X = x,
                        Height = qrImg.Height
                    });
                }
                return items;
            });
            printDocument.Print();
        }

        /// <summary>
        /// Lines print in list order and are typed by the integer cast of WebkassaCheckLineType;
        /// lines of any other type are skipped. The list needs at least three entries because
        /// entries 1 and 2 set the layout.
        /// </summary>
        public static void PrintWebkassaReceipt(List<WebkassaReceiptLine> receiptLines, int paperWidthMm = 80)
        {
            if (string.IsNullOrEmpty(PrinterName))
            {
                return;
            }

            var printDocument = GetPrintDocument("WebkassaDocument");

            PrintPaged(printDocument, e => {
                var items = new List<PrintItem>();
                var totalWidth = (int)e.PageSettings.PrintableArea.Width;
                var fontFamily = "Lucida Console";
                var fontSize = paperWidthMm == narrowPaperWidthMm ? 8 : 10;

                // Entries 1 and 2 together form the reference block: the font is fitted to them,
                // and their measured width sets both the common left edge and the image width.
                var qrBefore = receiptLines[1].Value + "\r\n" + receiptLines[2].Value;

                Font defaultFont = AdjustFontSize(e.Graphics, qrBefore, new Font(fontFamily, fontSize), totalWidth);
                // A separate regular-style font at the fitted size; its own height spaces the text
                // rows.
                Font textFont = new Font(fontFamily, defaultFont.SizeInPoints, FontStyle.Regular);
                SizeF qrBeforeSize = e.Graphics.MeasureString(qrBefore, defaultFont);
                var leftMargin = (totalWidth - qrBeforeSize.Width) / 2;

                foreach (var line in receiptLines)
                {
                    switch (line.Type)
                    {
                        case (int)WebkassaCheckLineType.Text:
                            items.Add(new PrintItem { Text = line.Value, Font = textFont, X = leftMargin, Height = textFont.GetHeight() });
                            break;
                        case (int)WebkassaCheckLineType.Image:
                            // Image lines carry base64 data, scaled to the reference block's
                            // width.
                            Image img = ResizeImage(Base64ToImage(line.Value), (int)qrBeforeSize.Width);
                            int x = (totalWidth - img.Width) / 2;
                            items.Add(new PrintItem { Image = img, X = x, Height = img.Height });
                            break;
                        case (int)WebkassaCheckLineType.QR:
                            // QR lines carry the text to encode; the code is centred at its
                            // generated size.
                            Bitmap qr = CreateQrCode(line.Value);
                            int qrX = (totalWidth - qr.Width) / 2;
                            items.Add(new PrintItem { Image = qr, X = qrX, Height = qr.Height });
                            break;
                    }
                }
                return items;
            });
            printDocument.Print();
        }

        /// <summary>
        /// Wires the print events of one document so pages are filled from a list built once per
        /// job. All handlers capture items and index, and both survive between PrintPage calls,
        /// which is how a later page resumes where the previous one stopped.
        /// </summary>
        private static void PrintPaged(PrintDocument printDocument, Func<PrintPageEventArgs, List<PrintItem>> buildItems)
        {
            List<PrintItem> items = null;
            int index = 0;

            // Reset so that printing the same document again rebuilds the list and starts from the
            // first row.
            printDocument.BeginPrint += (sender, e) => {
                items = null;
                index = 0;
            };

            // The fonts and images of the printed items are released once the job is done.
            printDocument.EndPrint += (sender, e) => items?.ForEach(item => { item.Font?.Dispose(); item.Image?.Dispose(); });

            printDocument.PrintPage += (sender, e) => {
                // Built on the first page only, because the layout needs that page's Graphics;
                // later pages reuse the list.
                if (items == null)
                {
                    items = buildItems(e);
                }
                // When the printable area reports no height, the full page bounds are used
                // instead.
                float pageHeight = e.PageSettings.PrintableArea.Height > 0
                    ? e.PageSettings.PrintableArea.Height
                    : e.PageBounds.Height;
                float y = 0;
                while (index < items.Count)
                {
                    PrintItem item = items[index];
                    // A row that would cross the page bottom moves to the next page, but only if
                    // something is already on this page. A single row taller than the page is
                    // still drawn at the top, so the job always advances. Example: a page 1100
                    // high with rows 14 high fits 78 rows (1092); the 79th would reach 1106 and
                    // starts the next page.
                    if (y > 0 && y + item.Height > pageHeight)
                    {
                        break;
                    }
                    if (item.Image != null)
                    {
                        e.Graphics.DrawImage(item.Image, new PointF(item.X, y));
                    }
                    else if (!string.IsNullOrEmpty(item.Text))
                    {
                        e.Graphics.DrawString(item.Text, item.Font, Brushes.Black, new PointF(item.X, y));
                    }
                    // Every row advances y, including empty text rows and spacers, which is how
                    // blank lines and gaps appear.
                    y += item.Height;
                    index++;
                }
                // Setting HasMorePages makes the printing system raise PrintPage again, continuing
                // from index.
                e.HasMorePages = index < items.Count;
            };
        }

        /// <summary>
        /// Разбивает текст на строки и добавляет их в коллекцию элементов печати.
        /// Метод не обращается напрямую к принтеру.
        /// </summary>
        private static void AddTextLines(List<PrintItem> items, Graphics g, string text, Font font, float xPos)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // Height taken from the target graphics, so line spacing follows the printer's
            // resolution.
            float lineHeight = font.GetHeight(g);
            // CRLF becomes LF first, so both line endings give one row per line with no stray
            // carriage returns; an empty line becomes a row with empty text.
            var lines = text.Replace("\r\n", "\n").Split('\n');

            foreach (var line in lines)
            {
                items.Add(new PrintItem { Text = line, Font = font, X = xPos, Height = lineHeight });
            }
        }

        /// <summary>
        /// A new document per call keeps the handlers added by PrintPaged from piling up across
        /// print jobs.
        /// </summary>
        private static PrintDocument GetPrintDocument(string documentName)
        {
            return new PrintDocument
            {
                DocumentName = documentName,
                PrinterSettings = { PrinterName = PrinterName }
            };
        }

        /// <summary>
        /// Steps the size in half points. It goes down while the text is wider than maxWidth and
        /// the size is above 5, then up while the text fills less than half of maxWidth and the
        /// size is below 20. Each replaced font is disposed, including the one passed in, so
        /// callers must use only the returned font. Example: a 10-point start drops at most ten
        /// steps, to 5 points, and keeps that size even if the text is still too wide.
        /// </summary>
        private static Font AdjustFontSize(Graphics g, string text, Font font, int maxWidth)
        {
            float currentSize = font.Size;
            SizeF textSize = g.MeasureString(text, font);

            while (textSize.Width > maxWidth && currentSize > 5)
            {
                currentSize -= 0.5f;
                Font smallerFont = new Font(font.FontFamily, currentSize, font.Style);
                font.Dispose();
                font = smallerFont;
                textSize = g.MeasureString(text, font);
            }
            // Growing stops at the first size that would overflow, so this loop never pushes the
            // text past maxWidth.
            while (textSize.Width < maxWidth * 0.5 && currentSize < 20)
            {
                currentSize += 0.5f;
                Font testFont = new Font(font.FontFamily, currentSize, font.Style);
                var testSize = g.MeasureString(text, testFont);
                if (testSize.Width <= maxWidth)
                {
                    font.Dispose();
                    font = testFont;
                    textSize = testSize;
                }
                else
                {
                    testFont.Dispose();
                    break;
                }
            }
            return font;
        }

        private static Bitmap CreateQrCode(string data)
        {
            // Produces a 150 by 150 code from UTF-8 text with ECI disabled, so no character-set
            // marker is written into the code.
            QrCodeEncodingOptions options = new QrCodeEncodingOptions
            {
                CharacterSet = "UTF-8",
                Width = 150,
                Height = 150,
                DisableECI = true
            };
            BarcodeWriter writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = options
            };
            return writer.Write(data);
        }

        private static Image Base64ToImage(string data)
        {
            // For a data URI, everything up to and including the first comma is dropped, leaving
            // only the base64 payload.
            if (data.Contains("data:image"))
            {
                data = data.Split(',')[1];
            }
            // Image.FromStream needs its stream to stay open while the image is in use, so the
            // stream is left to the image.
            var ms = new MemoryStream(Convert.FromBase64String(data));
            return Image.FromStream(ms);
        }

        /// <summary>
        /// Callers pass the width of the measured text block, so images line up with the text.
        /// </summary>
        private static Image ResizeImage(Image originalImage, int newWidth)
        {
            // Keeps the aspect ratio. For example, 300×150 scaled to width 200 gives height 100.
            // The original is disposed once it is drawn into the copy.
            var newHeight = (int)Math.Round((originalImage.Height / ((double)originalImage.Width)) * newWidth);

            Bitmap res = new Bitmap(newWidth, newHeight);
            using (Graphics g = Graphics.FromImage(res))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(originalImage, 0, 0, newWidth, newHeight);
            }
            originalImage.Dispose();
            return res;
        }
    }
}
