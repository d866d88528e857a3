#!/usr/bin/env bash
# Builds every part and runs all NUnit tests under Mono; the last line reads "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
dotnet build ImageVaultMigration.slnx -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
mkdir -p work
mono "$packages/nunit.consolerunner/3.16.3/tools/nunit3-console.exe" --noheader --work=work \
	MigrationUITest/bin/Debug/MigrationUITest.dll \
	ImageVaultLinkEditorPlugin/LinkEditorTest/bin/Debug/LinkEditorTest.dll
status=$?
sed -n 's/.*<test-run [^>]* passed="\([0-9]*\)" failed="\([0-9]*\)".*/\1 passed, \2 failed/p' work/TestResult.xml | head -1
exit $status
