# Construit le dossier d'application app/ : paprica.exe, les remplaçants (stubs/) et les données.
APP := app
# Noms de la liste de Traitement.CalculSignature qu'aucun code n'appelle : fichiers vides.
VIDES := $(addprefix $(APP)/,atihutils.dll ATIHZipLib64.dll crcmagic.dll sortsol.dll)
export MONO_IOMAP := all

.PHONY: all gere test run
all: gere $(VIDES)

gere:
	dotnet build src/paprica.csproj -v q -nologo

$(VIDES):
	touch $@

test: all
	dotnet build tests/paprica.Tests.csproj -v q -nologo
	cd $(APP) && mono xunit.console.exe paprica.Tests.dll -noshadow -parallel none

run: all
	mono $(APP)/paprica.exe
