/*
 * Builds a multi-page PDF report from image files as a coroutine. buildPDFPosturography starts
 * buildPDF, which picks the language and creates the document. It then puts the background, the
 * first panel image, a title and a logo on the first page. Each remaining path gets its own page
 * with the background and that image. Each image load is awaited before the next one starts, and
 * after the file is written the SResultados component on the same object is flagged done.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using com.rfilkov.kinect;
using sharpPDF;
using sharpPDF.Enumerators;

public class pdfBuilder : MonoBehaviour
{
    int language;
    sharpPDF.pdfColor GARTARO_White = new sharpPDF.pdfColor("ffffff");

    private Vector2 GetImageSize(string path, pdfPage PatientPage)
    {
        Texture2D tempTexture = new Texture2D(1, 1);
        byte[] bytes = System.IO.File.ReadAllBytes(path);
        tempTexture.LoadImage(bytes);
        Vector2 referenceImageSize = new Vector2(tempTexture.width, tempTexture.height);
        float imgRatio = referenceImageSize.x / referenceImageSize.y;
        int width = PatientPage.width - 20;
        int height = (int)(PatientPage.width / imgRatio);
        return new Vector2(width, height);
    }

    public void buildPDFPosturography(string resourcespath, bool[] ExerciseFinished, string[] paths, string background, string buildpath)
    {
        StartCoroutine(buildPDF(resourcespath, ExerciseFinished, paths, background, buildpath));
    }

    private IEnumerator buildPDF(string resourcespath, bool[] ExerciseFinished, string[] paths, string background, string buildpath)
    {
        // English maps to 1 and Spanish to 0; any other value leaves the previous setting.
        switch (MultilanguageManager.multilanguageManager.currentLen)
        {
            case (int)MultilanguageManager.Languages.EN:
                language = 1;
                break;
            case (int)MultilanguageManager.Languages.ES:
                language = 0;
                break;
        }
        pdfDocument myDoc = new pdfDocument("Gait assessment", "VALORA", false);

        int height = 1920;
        // Width is the height divided by about 0.707, the A4 side ratio, giving a landscape page;
        // a height of 1920 gives 2715.
        int width = (int)(height / 0.7070707f);
        pdfPage PatientPage = myDoc.addPage(width,height); //A4

        // Every panel image is placed at this same offset on its page.
        int xPos = 40;
        int yPos = 1035;

        // The background is added first at the origin, before the other images and the title.
        yield return StartCoroutine(PatientPage.newAddImage("FILE://" + background, 0, 0));
        yield return StartCoroutine(PatientPage.newAddImage("FILE://" + paths[0], xPos, yPos));

        string[] texts = MultilanguageManager.multilanguageManager.GetTexts();

        // The title is the last entry of the current language's text list.
        addTitle(PatientPage, texts[texts.Length - 1]);

        string logo = resourcespath + "/logo_informe.jpg";
        // The logo sits 250 units in from the page's width and height.
        yield return StartCoroutine(PatientPage.newAddImage("FILE://" + logo, PatientPage.width - 250, PatientPage.height - 250));



        // Starts at 1 because paths[0] is already on the first page, so a single path gives a
        // one-page report.
        for (int i = 1; i < paths.Length; i++)
        {

            pdfPage panelPage = myDoc.addPage(width, height); //A4

            yield return StartCoroutine(panelPage.newAddImage("FILE://" + background, 0, 0));
            yield return StartCoroutine(panelPage.newAddImage("FILE://" + paths[i], xPos, yPos));

        }

        myDoc.createPDF(buildpath);

        // Needs an SResultados component on the same GameObject; the flag is set only after
        // createPDF returns.
        GetComponent<SResultados>().pdfDone = true;

    }

    private pdfPage createPage (pdfDocument myDoc)
    {
        return myDoc.addPage(842, 595); //A4
    }

    private void addTitle(pdfPage page, string title)
    {
        int height = 60;
        int width = 60;
        pdfTable myTable = new pdfTable();
        // A single header column, half the page width minus the 60-unit inset, holds the title;
        // the table is placed 60 units from the left and 60 below the page height.
        myTable.tableHeader.addColumn(new pdfTableColumn(title, predefinedAlignment.Center, page.width / 2 - width));
        myTable.tableHeaderStyle = new pdfTableRowStyle(predefinedFont.TimesRomanBold, 46, new sharpPDF.pdfColor("000000"), GARTARO_White);
        myTable.borderSize = 0;
        myTable.borderColor = GARTARO_White;
        myTable.cellpadding = 15;
        page.addTable(myTable, width, page.height - height);
    }

    private void TableSetStyle(pdfTable table)
    {
        table.tableHeaderStyle = new pdfTableRowStyle(predefinedFont.Times, 14, new sharpPDF.pdfColor(predefinedColor.LightGray), GARTARO_White);
        table.rowStyle = new pdfTableRowStyle(predefinedFont.Times, 10, GARTARO_White, new sharpPDF.pdfColor(predefinedColor.LightGray));
        table.alternateRowStyle = table.rowStyle;
        table.cellpadding = 10;
        table.borderSize = 0;
        table.borderColor = new sharpPDF.pdfColor(predefinedColor.LightGray);
    }

}
